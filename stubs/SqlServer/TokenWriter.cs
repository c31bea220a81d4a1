// Part of the SQL Server stand-in (see Program.cs): writes the tokens of a TDS reply.
namespace SqlServerStandIn
{
    using System;
    using System.IO;
    using System.Text;

    public class TokenWriter
    {
        private readonly MemoryStream _buffer = new MemoryStream();

        public void Byte(byte value) { _buffer.WriteByte(value); }

        public void Bytes(byte[] value) { _buffer.Write(value, 0, value.Length); }

        public void UShort(int value) { Bytes(BitConverter.GetBytes((ushort)value)); }

        public void Int(int value) { Bytes(BitConverter.GetBytes(value)); }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort(1 + newValue.Length + oldValue.Length);
            Byte(type);
            Bytes(newValue);
            Bytes(oldValue);
        }

        /// <summary>
        /// DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF) with status, command and row count.
        /// </summary>
        public void Done(byte token, int status, int command, long rowCount)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Bytes(BitConverter.GetBytes(rowCount));
        }

        public void Error(int number, byte severity, string message, string procedure = "")
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            // State and line are always 1 and the server name is always "standin", whereas SQL
            // Server fills in the real state, server name and line.
            byte[] server = TdsSession.B_VarChar("standin");
            byte[] proc = TdsSession.B_VarChar(procedure);
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + text.Length + server.Length + proc.Length + 4);
            Int(number);
            Byte(1);
            Byte(severity);
            UShort(message.Length);
            Bytes(text);
            Bytes(server);
            Bytes(proc);
            Int(1);
        }

        public byte[] ToArray() { return _buffer.ToArray(); }
    }
}

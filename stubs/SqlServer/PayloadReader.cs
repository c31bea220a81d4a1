// Part of the SQL Server stand-in (see Program.cs): reads a request and its typed parameter values.
namespace SqlServerStandIn
{
    using System;
    using System.IO;
    using System.Text;

    public class PayloadReader
    {
        private readonly byte[] _data;
        private int _offset;

        public PayloadReader(byte[] data, int offset)
        {
            _data = data;
            _offset = offset;
        }

        public bool AtEnd { get { return _offset >= _data.Length; } }

        public byte Byte() { return _data[_offset++]; }

        public int UShort() { _offset += 2; return BitConverter.ToUInt16(_data, _offset - 2); }

        public byte[] Bytes(int count)
        {
            byte[] result = new byte[count];
            Buffer.BlockCopy(_data, _offset, result, 0, count);
            _offset += count;
            return result;
        }

        public string Unicode(int characters) { return Encoding.Unicode.GetString(Bytes(characters * 2)); }

        /// <summary>
        /// Reads TYPE_INFO and the value that follows it; null stands for SQL NULL.
        /// </summary>
        public object TypedValue()
        {
            int max;
            byte type = TypeInfo(out max);
            return Value(type, max);
        }

        /// <summary>
        /// Reads TYPE_INFO: the type and its maximum length (the collation of a string is skipped).
        /// </summary>
        public byte TypeInfo(out int max)
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: case 0x6F:
                    // INTN and DATETIMEN.
                    max = Byte();
                    break;
                case 0xE7: case 0xEF:
                    // NVARCHAR and NCHAR.
                    max = UShort();
                    Bytes(5);
                    break;
                default:
                    throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2"));
            }
            return type;
        }

        /// <summary>
        /// Reads a value of a type that TypeInfo read; null stands for SQL NULL.
        /// </summary>
        public object Value(byte type, int max)
        {
            if (type == 0x26 || type == 0x6F)
            {
                int length = Byte();
                if (length == 0)
                    return null;
                byte[] v = Bytes(length);
                if (type == 0x6F)
                    return DateTimeValue(v);
                return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v, 0) : length == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
            }
            // Strings: over 4000 characters the value comes in chunks.
            if (max != 0xFFFF)
            {
                int length = UShort();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(Bytes(length));
            }
            if (BitConverter.ToInt64(Bytes(8), 0) == -1)
                return null;
            MemoryStream chunks = new MemoryStream();
            int chunk;
            while ((chunk = BitConverter.ToInt32(Bytes(4), 0)) != 0)
                chunks.Write(Bytes(chunk), 0, chunk);
            return Encoding.Unicode.GetString(chunks.ToArray());
        }

        private static DateTime DateTimeValue(byte[] v)
        {
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) / 0.3);
        }
    }
}

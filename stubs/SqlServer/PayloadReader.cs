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
            byte type = Byte();
            switch (type)
            {
                case 0x26: case 0x6F:
                    {
                        // INTN and DATETIMEN: maximum length, then length and value.
                        Byte();
                        int length = Byte();
                        if (length == 0)
                            return null;
                        byte[] v = Bytes(length);
                        if (type == 0x6F)
                            return DateTimeValue(v);
                        return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v, 0) : length == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                    }
                case 0xE7: case 0xEF:
                    {
                        // NVARCHAR and NCHAR: maximum length and collation; over 4000 characters
                        // the value comes in chunks.
                        int max = UShort();
                        Bytes(5);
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
                default:
                    throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2"));
            }
        }

        private static DateTime DateTimeValue(byte[] v)
        {
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) / 0.3);
        }
    }
}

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
                case 0x1F: return null;
                case 0x30: return (int)Byte();
                case 0x32: return Byte() != 0;
                case 0x34: return (int)BitConverter.ToInt16(Bytes(2), 0);
                case 0x38: return BitConverter.ToInt32(Bytes(4), 0);
                case 0x7F: return BitConverter.ToInt64(Bytes(8), 0);
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);
                case 0x3D: return DateTimeValue(Bytes(8));
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E:
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0)
                            return null;
                        byte[] v = Bytes(length);
                        switch (type)
                        {
                            case 0x68: return v[0] != 0;
                            case 0x6D: return length == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                            case 0x6F: return DateTimeValue(v);
                            case 0x24: return new Guid(v);
                            case 0x6E: return (length == 4 ? BitConverter.ToInt32(v, 0) : ((long)BitConverter.ToInt32(v, 0) << 32) | BitConverter.ToUInt32(v, 4)) / 10000m;
                            default: return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v, 0) : length == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                        }
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte();
                        Byte();
                        int scale = Byte();
                        int length = Byte();
                        if (length == 0)
                            return null;
                        bool positive = Byte() == 1;
                        byte[] magnitude = Bytes(length - 1);
                        decimal value = 0;
                        for (int i = magnitude.Length - 1; i >= 0; i--)
                            value = value * 256 + magnitude[i];
                        for (int i = 0; i < scale; i++)
                            value /= 10;
                        return positive ? value : -value;
                    }
                case 0x28:
                    {
                        int length = Byte();
                        return length == 0 ? null : (object)new DateTime(1, 1, 1).AddDays(Int24(Bytes(3), 0));
                    }
                case 0x2A:
                    {
                        int scale = Byte();
                        int length = Byte();
                        if (length == 0)
                            return null;
                        byte[] v = Bytes(length);
                        long time = 0;
                        for (int i = length - 4; i >= 0; i--)
                            time = time * 256 + v[i];
                        for (int i = scale; i < 7; i++)
                            time *= 10;
                        return new DateTime(1, 1, 1).AddDays(Int24(v, length - 3)).AddTicks(time);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = UShort();
                        bool isText = type != 0xA5 && type != 0xAD;
                        if (isText)
                            Bytes(5);
                        byte[] v;
                        if (max == 0xFFFF)
                        {
                            long total = BitConverter.ToInt64(Bytes(8), 0);
                            if (total == -1)
                                return null;
                            MemoryStream chunks = new MemoryStream();
                            int chunk;
                            while ((chunk = BitConverter.ToInt32(Bytes(4), 0)) != 0)
                                chunks.Write(Bytes(chunk), 0, chunk);
                            v = chunks.ToArray();
                        }
                        else
                        {
                            int length = UShort();
                            if (length == 0xFFFF)
                                return null;
                            v = Bytes(length);
                        }
                        if (!isText)
                            return v;
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(v) : Encoding.Latin1.GetString(v);
                    }
                default:
                    throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2"));
            }
        }

        private static int Int24(byte[] v, int offset)
        {
            return v[offset] | (v[offset + 1] << 8) | (v[offset + 2] << 16);
        }

        private static DateTime DateTimeValue(byte[] v)
        {
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) / 0.3);
        }
    }
}

/*
 * Serializes and parses one socket message: Connector reads received frames with it, and Requests
 * serialize into it. Multibyte numbers go through BitConverter and are byte-reversed on
 * little-endian machines, so the wire order is always big-endian. Strings are a length prefix
 * followed by raw UTF-8 bytes, which are never reversed. A read that runs past the end throws
 * EndOfStreamException instead of returning partial data.
 */
using System;
using System.IO;
using System.Text;

namespace LTNet
{
    /// <summary>
    /// Byte stream of one socket message: numbers big-endian, strings UTF-8 behind a length
    /// (one byte for String8, two for String16). A null string goes out as an empty one.
    /// </summary>
    public class DataStream
    {
        private readonly MemoryStream mStream;

        public DataStream()
        {
            mStream = new MemoryStream();
        }

        public DataStream(byte[] data)
        {
            // Wraps the received bytes read-only; this instance is meant only for the Read
            // methods.
            mStream = new MemoryStream(data, false);
        }

        public byte[] ToArray()
        {
            return mStream.ToArray();
        }

        private byte[] Read(int count)
        {
            byte[] b = new byte[count];
            // Fewer bytes than asked means the message ended early.
            if (mStream.Read(b, 0, count) != count)
            {
                throw new EndOfStreamException();
            }
            if (BitConverter.IsLittleEndian)
            {
                // Example: ReadUInt16 on bytes 01 02 reverses them to 02 01 on a little-endian
                // machine, and BitConverter then yields 0x0102 = 258.
                Array.Reverse(b);
            }
            return b;
        }

        private void Write(byte[] b)
        {
            if (BitConverter.IsLittleEndian)
            {
                // Example: WriteInt32(1) emits 00 00 00 01 whatever the machine's byte order.
                Array.Reverse(b);
            }
            mStream.Write(b, 0, b.Length);
        }

        public byte ReadByte()
        {
            int b = mStream.ReadByte();
            if (b < 0)
            {
                throw new EndOfStreamException();
            }
            return (byte)b;
        }

        public short ReadInt16() { return BitConverter.ToInt16(Read(2), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(Read(2), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(Read(4), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(Read(4), 0); }
        public long ReadInt64() { return BitConverter.ToInt64(Read(8), 0); }
        public ulong ReadUInt64() { return BitConverter.ToUInt64(Read(8), 0); }
        /// <summary>
        /// The SInt variants use the same fixed-width big-endian encoding as the plain ones.
        /// </summary>
        public int ReadSInt32() { return ReadInt32(); }
        public long ReadSInt64() { return ReadInt64(); }

        public string ReadString8()
        {
            // The prefix byte (0 to 255) counts UTF-8 bytes, not characters.
            return ReadText(ReadByte());
        }

        public string ReadString16()
        {
            return ReadText(ReadUInt16());
        }

        private string ReadText(int len)
        {
            byte[] b = new byte[len];
            if (mStream.Read(b, 0, len) != len)
            {
                throw new EndOfStreamException();
            }
            return Encoding.UTF8.GetString(b);
        }

        public void WriteByte(byte value) { mStream.WriteByte(value); }
        /// <summary>
        /// The cast keeps the bit pattern, so -1 goes out as 0xFF.
        /// </summary>
        public void WriteSByte(sbyte value) { mStream.WriteByte((byte)value); }
        public void WriteInt16(short value) { Write(BitConverter.GetBytes(value)); }
        public void WriteUInt16(ushort value) { Write(BitConverter.GetBytes(value)); }
        public void WriteInt32(int value) { Write(BitConverter.GetBytes(value)); }
        public void WriteUInt32(uint value) { Write(BitConverter.GetBytes(value)); }
        public void WriteInt64(long value) { Write(BitConverter.GetBytes(value)); }
        public void WriteUInt64(ulong value) { Write(BitConverter.GetBytes(value)); }
        public void WriteSInt32(int value) { WriteInt32(value); }
        public void WriteFloat(float value) { Write(BitConverter.GetBytes(value)); }

        public void WriteRaw(byte[] data)
        {
            // Unlike Write, raw bytes keep their order.
            mStream.Write(data, 0, data.Length);
        }

        public void WriteString8(string value)
        {
            byte[] b = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The prefix is the UTF-8 byte count: "héllo" has 5 characters but writes 6 as its
            // length.
            WriteByte((byte)b.Length);
            WriteRaw(b);
        }

        public void WriteString16(string value)
        {
            byte[] b = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // Same layout with a two-byte big-endian length, read back by ReadString16.
            WriteUInt16((ushort)b.Length);
            WriteRaw(b);
        }
    }
}

// Stand-in for the game's server (part of stubs/GameServer): the socket protocol's byte layout,
// big-endian numbers and length-prefixed UTF-8 strings, each message framed by a 32-bit length.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace GameServer
{
    public class WireReader
    {
        private readonly byte[] data;
        private int pos;

        public WireReader(byte[] data) { this.data = data; }

        private ReadOnlySpan<byte> Take(int n)
        {
            if (pos + n > data.Length) throw new EndOfStreamException();
            var s = new ReadOnlySpan<byte>(data, pos, n);
            pos += n;
            return s;
        }

        public byte Byte() => Take(1)[0];
        public short Int16() => BinaryPrimitives.ReadInt16BigEndian(Take(2));
        public ushort UInt16() => BinaryPrimitives.ReadUInt16BigEndian(Take(2));
        public int Int32() => BinaryPrimitives.ReadInt32BigEndian(Take(4));
        public uint UInt32() => BinaryPrimitives.ReadUInt32BigEndian(Take(4));
        public long Int64() => BinaryPrimitives.ReadInt64BigEndian(Take(8));
        public ulong UInt64() => BinaryPrimitives.ReadUInt64BigEndian(Take(8));
        public float Float() => BinaryPrimitives.ReadSingleBigEndian(Take(4));
        public string String8() => Encoding.UTF8.GetString(Take(Byte()));
        public string String16() => Encoding.UTF8.GetString(Take(UInt16()));
        public byte[] Raw(int n) => Take(n).ToArray();
    }

    public class WireWriter
    {
        private readonly MemoryStream ms = new MemoryStream();

        private WireWriter Put(Span<byte> b) { ms.Write(b); return this; }

        public WireWriter Byte(byte v) { ms.WriteByte(v); return this; }
        public WireWriter Int16(short v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteInt16BigEndian(b, v); return Put(b); }
        public WireWriter UInt16(ushort v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16BigEndian(b, v); return Put(b); }
        public WireWriter Int32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32BigEndian(b, v); return Put(b); }
        public WireWriter UInt32(uint v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteUInt32BigEndian(b, v); return Put(b); }
        public WireWriter Int64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64BigEndian(b, v); return Put(b); }
        public WireWriter UInt64(ulong v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteUInt64BigEndian(b, v); return Put(b); }
        public WireWriter String8(string s) { var b = Encoding.UTF8.GetBytes(s ?? ""); Byte((byte)b.Length); ms.Write(b); return this; }
        public WireWriter String16(string s) { var b = Encoding.UTF8.GetBytes(s ?? ""); UInt16((ushort)b.Length); ms.Write(b); return this; }
        public WireWriter Raw(byte[] b) { ms.Write(b); return this; }
        public byte[] ToArray() => ms.ToArray();

        /// <summary>The message as sent: its length, then the bytes.</summary>
        public byte[] Frame()
        {
            var body = ms.ToArray();
            var frame = new byte[body.Length + 4];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            return frame;
        }
    }
}

// Stands in for Microsoft SQL Server: the TDS 7.x wire format (packets, tokens, typed values) that
// System.Data.SqlClient speaks, enough for the statements, RPCs and transactions the web application sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads and writes whole TDS messages (one or more packets) on a socket.</summary>
    class TdsStream
    {
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
        readonly NetworkStream net;
        public int PacketSize = 4096;
        byte packetId;

        public TdsStream(NetworkStream net) { this.net = net; }

        /// <summary>Reads one message; returns false when the client has closed the connection.</summary>
        public bool Read(out byte type, out byte status, out byte[] payload)
        {
            type = 0; status = 0; payload = null;
            var body = new MemoryStream();
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExactly(header, 8)) return false;
                if (first) { type = header[0]; status = header[1]; first = false; }
                int len = (header[2] << 8) | header[3];
                var data = new byte[len - 8];
                if (!ReadExactly(data, data.Length)) return false;
                body.Write(data, 0, data.Length);
                if ((header[1] & 1) != 0) break;
            }
            payload = body.ToArray();
            return true;
        }

        bool ReadExactly(byte[] buf, int count)
        {
            int off = 0;
            while (off < count)
            {
                int n = net.Read(buf, off, count - off);
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        public void Write(byte type, byte[] data)
        {
            int max = PacketSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var pkt = new byte[n + 8];
                pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                // The header always carries session id 51 and window 0 in this stub, whereas SQL
                // Server puts the connection's own SPID in these bytes.
                pkt[4] = 0; pkt[5] = 51; pkt[6] = ++packetId; pkt[7] = 0;
                Buffer.BlockCopy(data, off, pkt, 8, n);
                net.Write(pkt, 0, pkt.Length);
                off += n;
            } while (off < data.Length);
        }
    }

    /// <summary>Kinds of result column the stand-in sends, with their TDS type.</summary>
    enum ColKind { Int, BigInt, Bit, Float, DateTime, Decimal, NVarChar, NVarCharMax, VarBinary, VarBinaryMax }

    class Column
    {
        public string Name; public ColKind Kind; public int Size; public byte Scale;
    }

    /// <summary>Builds the token stream of one reply.</summary>
    class TokenWriter
    {
        public const ushort DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttn = 0x20;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;

        public TokenWriter() { w = new BinaryWriter(ms, Encoding.Unicode); }
        public byte[] ToArray() => ms.ToArray();
        public bool Empty => ms.Length == 0;

        void BVarChar(string s) { s ??= ""; w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        void UsVarChar(string s) { s ??= ""; w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        byte[] Sub(Action<BinaryWriter> body)
        {
            var m = new MemoryStream(); var b = new BinaryWriter(m, Encoding.Unicode); body(b); b.Flush(); return m.ToArray();
        }

        void EnvChange(byte kind, byte[] body) { w.Write((byte)0xE3); w.Write((ushort)(body.Length + 1)); w.Write(kind); w.Write(body); }

        public void EnvChangeString(byte kind, string newValue, string oldValue) =>
            EnvChange(kind, Sub(b => { foreach (var s in new[] { newValue, oldValue }) { b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); } }));

        public void EnvChangeBytes(byte kind, byte[] newValue, byte[] oldValue) =>
            EnvChange(kind, Sub(b => { b.Write((byte)newValue.Length); b.Write(newValue); b.Write((byte)oldValue.Length); b.Write(oldValue); }));

        public void LoginAck(uint tdsVersion)
        {
            var body = Sub(b =>
            {
                b.Write((byte)1);
                b.Write((byte)(tdsVersion >> 24)); b.Write((byte)(tdsVersion >> 16)); b.Write((byte)(tdsVersion >> 8)); b.Write((byte)tdsVersion);
                string prog = "Microsoft SQL Server"; b.Write((byte)prog.Length); b.Write(Encoding.Unicode.GetBytes(prog));
                b.Write((byte)15); b.Write((byte)0); b.Write((byte)0x07); b.Write((byte)0xD0);
            });
            w.Write((byte)0xAD); w.Write((ushort)body.Length); w.Write(body);
        }

        public void Error(int number, string message, byte severity = 16, string proc = "")
        {
            var body = Sub(b =>
            {
                // State is always 1, the server name is fixed and the line number is always 1 in
                // this stub, unlike SQL Server, which reports the real state, instance name and
                // failing line.
                b.Write(number); b.Write((byte)1); b.Write(severity);
                b.Write((ushort)message.Length); b.Write(Encoding.Unicode.GetBytes(message));
                string srv = "SqlServerStandIn"; b.Write((byte)srv.Length); b.Write(Encoding.Unicode.GetBytes(srv));
                b.Write((byte)proc.Length); b.Write(Encoding.Unicode.GetBytes(proc));
                b.Write(1);
            });
            w.Write((byte)0xAA); w.Write((ushort)body.Length); w.Write(body);
        }

        public void Done(byte token, ushort status, ushort cmd, long count)
        {
            w.Write(token); w.Write(status); w.Write(cmd); w.Write(count);
        }

        public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

        public void ColMetadata(List<Column> cols)
        {
            w.Write((byte)0x81); w.Write((ushort)cols.Count);
            foreach (var c in cols)
            {
                // Every column is sent with the same flags, nullable and updateability unknown,
                // whereas SQL Server reports each column's own nullability, identity and
                // updateability.
                w.Write(0u); w.Write((ushort)0x0009); // user type, flags: nullable, updateable unknown
                switch (c.Kind)
                {
                    case ColKind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case ColKind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                    case ColKind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case ColKind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                    case ColKind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                    // Decimals are always declared with precision 38, not the column's declared
                    // precision as SQL Server sends.
                    case ColKind.Decimal: w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write(c.Scale); break;
                    case ColKind.NVarChar: w.Write((byte)0xE7); w.Write((ushort)(Math.Max(1, c.Size) * 2)); w.Write(Collation); break;
                    case ColKind.NVarCharMax: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                    case ColKind.VarBinary: w.Write((byte)0xA5); w.Write((ushort)Math.Max(1, c.Size)); break;
                    case ColKind.VarBinaryMax: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                }
                BVarChar(c.Name);
            }
        }

        public void Row(List<Column> cols, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                object v = values[i];
                bool isNull = v == null || v is DBNull;
                switch (cols[i].Kind)
                {
                    case ColKind.Int: if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v)); } break;
                    case ColKind.BigInt: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
                    case ColKind.Bit: if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); } break;
                    case ColKind.Float: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v)); } break;
                    case ColKind.DateTime:
                        if (isNull) { w.Write((byte)0); break; }
                        var dt = Convert.ToDateTime(v);
                        // Dates before 1900 are raised to 1900-01-01 here, while SQL Server's
                        // datetime reaches back to 1753 by sending a negative day count.
                        if (dt < Epoch) dt = Epoch;
                        int days = (dt.Date - Epoch).Days;
                        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks / 10000.0 * 0.3);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        w.Write((byte)8); w.Write(days); w.Write((uint)ticks); break;
                    case ColKind.Decimal:
                        if (isNull) { w.Write((byte)0); break; }
                        decimal d = Math.Round(Convert.ToDecimal(v), cols[i].Scale);
                        var bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * Pow10(cols[i].Scale)));
                        w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1));
                        w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0); break;
                    case ColKind.NVarChar:
                        if (isNull) { w.Write((ushort)0xFFFF); break; }
                        var sb = Encoding.Unicode.GetBytes(AsString(v)); w.Write((ushort)sb.Length); w.Write(sb); break;
                    case ColKind.VarBinary:
                        if (isNull) { w.Write((ushort)0xFFFF); break; }
                        var bb = (byte[])v; w.Write((ushort)bb.Length); w.Write(bb); break;
                    case ColKind.NVarCharMax:
                    case ColKind.VarBinaryMax:
                        if (isNull) { w.Write(ulong.MaxValue); break; }
                        var pb = cols[i].Kind == ColKind.NVarCharMax ? Encoding.Unicode.GetBytes(AsString(v)) : (byte[])v;
                        w.Write((ulong)pb.Length);
                        if (pb.Length > 0) { w.Write(pb.Length); w.Write(pb); }
                        w.Write(0); break;
                }
            }
        }

        static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

        static string AsString(object v) => v switch
        {
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss"),
            TimeSpan t => t.ToString(),
            byte[] b => Encoding.UTF8.GetString(b),
            bool b => b ? "1" : "0",
            IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            _ => Convert.ToString(v)
        };
    }

    /// <summary>Reads the typed values of an RPC request.</summary>
    class TdsReader
    {
        readonly byte[] buf; public int Pos;
        public TdsReader(byte[] buf, int pos) { this.buf = buf; Pos = pos; }
        public bool More => Pos < buf.Length;
        public byte Byte() => buf[Pos++];
        public ushort UShort() { var v = BitConverter.ToUInt16(buf, Pos); Pos += 2; return v; }
        public int Int() { var v = BitConverter.ToInt32(buf, Pos); Pos += 4; return v; }
        public long Long() { var v = BitConverter.ToInt64(buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(buf, Pos, b, 0, n); Pos += n; return b; }
        public string Chars(int n) { var s = Encoding.Unicode.GetString(buf, Pos, n * 2); Pos += n * 2; return s; }
        public string BVarChar() => Chars(Byte());

        /// <summary>Skips the ALL_HEADERS block that TDS 7.2+ puts before batches, RPCs and transaction requests.</summary>
        public void SkipAllHeaders()
        {
            if (buf.Length >= 4) { int total = BitConverter.ToInt32(buf, 0); if (total >= 4 && total <= buf.Length) Pos = total; }
        }

        /// <summary>Reads a TYPE_INFO and the value that follows it (an RPC parameter).</summary>
        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    Byte(); int len = Byte();
                    if (len == 0) return DBNull.Value;
                    var b = Bytes(len);
                    switch (type)
                    {
                        case 0x26: return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                        case 0x68: return b[0] != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E: return len == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                        case 0x24: return new Guid(b);
                        default:
                            if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                    }
                }
                case 0x6A: case 0x6C:
                {
                    Byte(); Byte(); byte scale = Byte(); int len = Byte();
                    if (len == 0) return DBNull.Value;
                    bool positive = Byte() == 1; var m = Bytes(len - 1); var full = new byte[16]; Buffer.BlockCopy(m, 0, full, 0, m.Length);
                    var d = new decimal(BitConverter.ToInt32(full, 0), BitConverter.ToInt32(full, 4), BitConverter.ToInt32(full, 8), !positive, scale);
                    return d;
                }
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                {
                    byte scale = type == 0x28 ? (byte)0 : Byte(); int len = Byte();
                    if (len == 0) return DBNull.Value;
                    var b = Bytes(len);
                    int dateLen = type == 0x29 ? 0 : 3, timeLen = len - dateLen - (type == 0x2B ? 2 : 0);
                    long t = 0; for (int i = timeLen - 1; i >= 0; i--) t = (t << 8) | b[i];
                    long ticks = t; for (int i = scale; i < 7; i++) ticks *= 10;
                    if (type == 0x29) return new TimeSpan(ticks);
                    int days = b[timeLen] | (b[timeLen + 1] << 8) | (b[timeLen + 2] << 16);
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(type == 0x28 ? 0 : ticks);
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    ushort max = UShort();
                    bool text = type != 0xA5 && type != 0xAD, unicode = type == 0xE7 || type == 0xEF;
                    if (text) Bytes(5);
                    byte[] b;
                    if (max == 0xFFFF)
                    {
                        ulong total = (ulong)Long();
                        if (total == ulong.MaxValue) return DBNull.Value;
                        var ms = new MemoryStream();
                        for (int n = Int(); n != 0; n = Int()) ms.Write(Bytes(n), 0, n);
                        b = ms.ToArray();
                    }
                    else
                    {
                        ushort len = UShort();
                        if (len == 0xFFFF) return DBNull.Value;
                        b = Bytes(len);
                    }
                    if (!text) return b;
                    // Non-Unicode text is always decoded as Latin-1, and the collation bytes
                    // skipped earlier are ignored, whereas SQL Server uses the code page of the
                    // parameter's collation.
                    return unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
                case 0x63: case 0x23: case 0x22:
                {
                    Int(); if (type != 0x22) Bytes(5);
                    int len = Int();
                    if (len == -1) return DBNull.Value;
                    var b = Bytes(len);
                    return type == 0x63 ? Encoding.Unicode.GetString(b) : type == 0x23 ? Encoding.Latin1.GetString(b) : (object)b;
                }
                default:
                    // Parameter types not listed above, such as xml or sql_variant, are rejected
                    // here, though SQL Server accepts them.
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }
    }
}

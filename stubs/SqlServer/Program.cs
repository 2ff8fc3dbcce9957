// Stands in for Microsoft SQL Server: listens for TDS (System.Data.SqlClient) on 127.0.0.1:1433 and runs every
// statement, sp_executesql call, stored procedure call and transaction request on MariaDB through MySqlConnector.
// Usage: SqlServer <MariaDB connection string> [port]
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    class Program
    {
        static void Main(string[] args)
        {
            string backend = args.Length > 0 ? args[0] : "Server=127.0.0.1;User ID=root;Database=AS3";
            int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, backend).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One client connection, with its own MariaDB connection (so @@IDENTITY and transactions stay per session).</summary>
    class Session
    {
        readonly TcpClient client;
        readonly string backendConnectionString;
        TdsStream tds;
        MySqlConnection db;
        MySqlTransaction tx;
        long txId;
        int newPacketSize;
        static long txCounter;

        public Session(TcpClient client, string backend) { this.client = client; backendConnectionString = backend; }

        public void Run()
        {
            try
            {
                client.NoDelay = true;
                tds = new TdsStream(client.GetStream());
                while (tds.Read(out byte type, out byte status, out byte[] payload))
                {
                    // Both reset bits lead to a rollback here. In SQL Server, the
                    // RESETCONNECTIONSKIPTRAN bit (0x10) keeps the open transaction, and a reset
                    // also clears other session state. ResetConnection only drops the transaction.
                    if ((status & 0x18) != 0) ResetConnection();
                    if (type == TdsStream.PreLogin) { tds.Write(TdsStream.Reply, PreLoginReply()); continue; }
                    var w = new TokenWriter();
                    try { Handle(type, payload, w); }
                    catch (Exception e) when (!(e is System.IO.IOException || e is SocketException))
                    {
                        Console.Error.WriteLine("request failed: " + e);
                        w = new TokenWriter();
                        w.Error(50000, e.Message);
                        w.Done(0xFD, TokenWriter.DoneError, 0, 0);
                    }
                    tds.Write(TdsStream.Reply, w.ToArray());
                    if (newPacketSize > 0) { tds.PacketSize = newPacketSize; newPacketSize = 0; }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("session failed: " + e); }
            finally
            {
                try { tx?.Rollback(); } catch { }
                db?.Dispose();
                client.Close();
            }
        }

        void Handle(byte type, byte[] payload, TokenWriter w)
        {
            switch (type)
            {
                case TdsStream.Login7: Login(payload, w); break;
                case TdsStream.SqlBatch: Batch(payload, w); break;
                case TdsStream.Rpc: Rpc(payload, w); break;
                case TdsStream.TransactionManager: Transaction(payload, w); break;
                case TdsStream.Attention: w.Done(0xFD, TokenWriter.DoneAttn, 0, 0); break;
                default: w.Error(4002, "Unsupported TDS message type " + type, 20); w.Done(0xFD, TokenWriter.DoneError, 0, 0); break;
            }
        }

        /// <summary>
        /// Encryption is refused here, so a client that demands it cannot connect. SQL Server can
        /// negotiate TLS at this step.
        /// </summary>
        static byte[] PreLoginReply()
        {
            // VERSION 15.0.2000, ENCRYPTION not supported, INSTOPT, THREADID, MARS off
            var options = new (byte token, byte[] data)[]
            {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
                (3, new byte[] { 0, 0, 0, 0 }), (4, new byte[] { 0 })
            };
            var head = new List<byte>(); var data = new List<byte>();
            int offset = options.Length * 5 + 1;
            foreach (var (token, d) in options)
            {
                head.Add(token); head.Add((byte)((offset + data.Count) >> 8)); head.Add((byte)(offset + data.Count));
                head.Add((byte)(d.Length >> 8)); head.Add((byte)d.Length);
                data.AddRange(d);
            }
            head.Add(0xFF);
            head.AddRange(data);
            return head.ToArray();
        }

        void Login(byte[] p, TokenWriter w)
        {
            // No login name or password is read or checked, so any login is accepted, unlike SQL
            // Server, which authenticates it.
            uint tdsVersion = BitConverter.ToUInt32(p, 4);
            int packetSize = BitConverter.ToInt32(p, 8);
            string database = Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, 68), BitConverter.ToUInt16(p, 70) * 2);
            var csb = new MySqlConnectionStringBuilder(backendConnectionString)
            {
                AllowUserVariables = true, IgnoreCommandTransaction = true, ConvertZeroDateTime = true,
                GuidFormat = MySqlGuidFormat.None, TreatTinyAsBoolean = true, NoBackslashEscapes = true
            };
            if (database.Length > 0) csb.Database = database;
            try
            {
                db = new MySqlConnection(csb.ConnectionString);
                db.Open();
            }
            catch (Exception e)
            {
                w.Error(4060, "Cannot open database \"" + database + "\" requested by the login. " + e.Message, 11);
                w.Done(0xFD, TokenWriter.DoneError, 0, 0);
                return;
            }
            w.EnvChangeString(1, database.Length > 0 ? database : csb.Database, "master");
            w.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
            w.EnvChangeString(2, "us_english", "");
            w.LoginAck(tdsVersion);
            if (packetSize >= 512 && packetSize <= 32767)
            {
                w.EnvChangeString(4, packetSize.ToString(), tds.PacketSize.ToString());
                newPacketSize = packetSize;
            }
            w.Done(0xFD, 0, 0, 0);
        }

        void ResetConnection()
        {
            if (tx == null) return;
            try { tx.Rollback(); } catch { }
            tx = null;
        }

        void Batch(byte[] p, TokenWriter w)
        {
            var r = new TdsReader(p, 0);
            r.SkipAllHeaders();
            string sql = r.Chars((p.Length - r.Pos) / 2);
            Execute(sql, null, w, false);
            w.Done(0xFD, 0, 0, 0);
        }

        void Rpc(byte[] p, TokenWriter w)
        {
            var r = new TdsReader(p, 0);
            r.SkipAllHeaders();
            ushort nameLen = r.UShort();
            string proc = nameLen == 0xFFFF ? ProcById(r.UShort()) : r.Chars(nameLen);
            r.UShort(); // option flags
            var parameters = new List<(string name, object value)>();
            while (r.More)
            {
                byte b = p[r.Pos];
                if (b == 0x80 || b == 0xFF || b == 0xFE) break; // a second RPC in the same request is not used
                string name = r.BVarChar();
                r.Byte(); // status flags
                parameters.Add((name.TrimStart('@'), r.TypedValue()));
            }
            bool ok;
            proc = proc.Replace("[", "").Replace("]", "");
            if (proc.Contains('.')) proc = proc.Substring(proc.LastIndexOf('.') + 1);
            // Only sp_executesql is run as a system procedure. The sp_prepare, sp_execute and
            // cursor procedures that SQL Server provides fall to CallProcedure and fail with error
            // 2812 unless MariaDB has a routine of that name. The declared types in
            // sp_executesql's second argument are skipped, not applied to the values.
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = Convert.ToString(parameters[0].value);
                ok = Execute(sql, parameters.Skip(2).ToList(), w, true);
            }
            else ok = CallProcedure(proc, parameters, w);
            // The status here is 0 or -6, not the value the procedure returns as in SQL Server,
            // and no output parameters are sent back.
            w.ReturnStatus(ok ? 0 : -6);
            w.Done(0xFE, ok ? (ushort)0 : TokenWriter.DoneError, 0, 0);
        }

        static string ProcById(ushort id) => id switch { 10 => "sp_executesql", 1 => "sp_cursor", 11 => "sp_prepare", 12 => "sp_execute", _ => "sp_" + id };

        /// <summary>Runs a T-SQL batch; stops at the first error, as SQL Server does for most of them.</summary>
        bool Execute(string sql, List<(string name, object value)> parameters, TokenWriter w, bool inProc)
        {
            List<string> statements;
            try { statements = TSql.Rewrite(sql); }
            catch (Exception e) { w.Error(102, "Incorrect syntax: " + e.Message); w.Done(0xFD, TokenWriter.DoneError | TokenWriter.DoneMore, 0, 0); return false; }
            foreach (var statement in statements)
            {
                var cmd = new MySqlCommand(statement, db, tx);
                if (parameters != null)
                    foreach (var (name, value) in parameters)
                        cmd.Parameters.AddWithValue("@" + name, value);
                if (!Run(cmd, w, inProc, FirstWord(statement))) return false;
            }
            return true;
        }

        static ushort FirstWord(string statement)
        {
            string first = statement.TrimStart().Split(new[] { ' ', '\t', '\r', '\n', '(' }, 2)[0].ToUpperInvariant();
            return first switch { "INSERT" => TokenWriter.CmdInsert, "UPDATE" => TokenWriter.CmdUpdate, "DELETE" => TokenWriter.CmdDelete, "SELECT" => TokenWriter.CmdSelect, _ => (ushort)0 };
        }

        bool CallProcedure(string proc, List<(string name, object value)> parameters, TokenWriter w)
        {
            var names = new List<string>();
            using (var q = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @p AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", db, tx))
            {
                q.Parameters.AddWithValue("@p", proc);
                using var rd = q.ExecuteReader();
                while (rd.Read()) names.Add(rd.GetString(0));
            }
            if (names.Count == 0 && !ProcedureExists(proc))
            {
                w.Error(2812, "Could not find stored procedure '" + proc + "'.", 16, proc);
                w.Done(0xFF, TokenWriter.DoneError | TokenWriter.DoneMore, 0, 0);
                return false;
            }
            foreach (var (name, _) in parameters)
                if (!names.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
                {
                    w.Error(8145, "@" + name + " is not a parameter for procedure " + proc + ".", 16, proc);
                    w.Done(0xFF, TokenWriter.DoneError | TokenWriter.DoneMore, 0, 0);
                    return false;
                }
            var cmd = new MySqlCommand("CALL `" + proc + "`(" + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")", db, tx);
            for (int i = 0; i < names.Count; i++)
            {
                var given = parameters.FirstOrDefault(x => x.name.Equals(names[i], StringComparison.OrdinalIgnoreCase));
                // A parameter the caller leaves out is passed as NULL. SQL Server would use the
                // procedure's declared default or fail with error 201.
                cmd.Parameters.AddWithValue("@p" + i, given.name == null ? DBNull.Value : given.value);
            }
            return Run(cmd, w, true, 0);
        }

        bool ProcedureExists(string proc)
        {
            using var q = new MySqlCommand("SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = @p", db, tx);
            q.Parameters.AddWithValue("@p", proc);
            return Convert.ToInt64(q.ExecuteScalar()) > 0;
        }

        /// <summary>Runs one MariaDB command and writes its result sets and row count as TDS tokens.</summary>
        bool Run(MySqlCommand cmd, TokenWriter w, bool inProc, ushort curCmd)
        {
            byte done = inProc ? (byte)0xFF : (byte)0xFD;
            try
            {
                using (cmd)
                using (var rd = cmd.ExecuteReader())
                {
                    bool any = false;
                    do
                    {
                        if (rd.FieldCount == 0) continue;
                        any = true;
                        var schema = rd.GetColumnSchema();
                        var rows = new List<object[]>();
                        while (rd.Read()) { var v = new object[rd.FieldCount]; rd.GetValues(v); rows.Add(v); }
                        var cols = schema.Select((c, i) => new Column { Name = c.ColumnName, Kind = Kind(c, rows, i), Size = c.ColumnSize ?? 0, Scale = (byte)(c.NumericScale ?? 0) }).ToList();
                        w.ColMetadata(cols);
                        foreach (var row in rows) w.Row(cols, row);
                        w.Done(done, TokenWriter.DoneMore | TokenWriter.DoneCount, TokenWriter.CmdSelect, rows.Count);
                    } while (rd.NextResult());
                    if (!any || (curCmd != 0 && curCmd != TokenWriter.CmdSelect))
                        w.Done(done, (ushort)(TokenWriter.DoneMore | (rd.RecordsAffected >= 0 && curCmd != 0 ? TokenWriter.DoneCount : 0)), curCmd, Math.Max(0, rd.RecordsAffected));
                }
                return true;
            }
            catch (MySqlException e)
            {
                w.Error(ErrorNumber(e.Number), e.Message);
                w.Done(done, TokenWriter.DoneError | TokenWriter.DoneMore, curCmd, 0);
                return false;
            }
        }

        /// <summary>SQL Server's number for a MariaDB error where one matches, else 50000 + the MariaDB number.</summary>
        static int ErrorNumber(int mariaDb) => mariaDb switch
        {
            1062 => 2627, 1146 => 208, 1054 => 207, 1064 => 102, 1048 => 515, 1305 => 2812, 1213 => 1205, _ => 50000 + mariaDb
        };

        /// <summary>The SQL Server type a MariaDB result column is sent as (int, bigint, bit, float, datetime, nvarchar, varbinary).</summary>
        static ColKind Kind(System.Data.Common.DbColumn c, List<object[]> rows, int i)
        {
            var t = c is MySqlDbColumn mc ? mc.ProviderType : MySqlDbType.VarChar;
            Func<bool> fitsInt = () => rows.All(r => r[i] is DBNull || r[i] == null || (Convert.ToDecimal(r[i]) >= int.MinValue && Convert.ToDecimal(r[i]) <= int.MaxValue && Convert.ToDecimal(r[i]) == decimal.Truncate(Convert.ToDecimal(r[i]))));
            switch (t)
            {
                case MySqlDbType.Bool: return ColKind.Bit;
                case MySqlDbType.Bit: return (c.ColumnSize ?? 1) == 1 ? ColKind.Bit : ColKind.BigInt;
                case MySqlDbType.Byte: case MySqlDbType.UByte: case MySqlDbType.Int16: case MySqlDbType.UInt16:
                case MySqlDbType.Int24: case MySqlDbType.UInt24: case MySqlDbType.Int32: case MySqlDbType.Null:
                    return ColKind.Int;
                case MySqlDbType.UInt32: case MySqlDbType.Int64: case MySqlDbType.UInt64:
                    // Integer types are chosen from the values read. A bigint or unsigned column
                    // whose rows all fit in int goes out as int, and so does a scale-0 decimal.
                    // SQL Server sends a column's declared type whatever its values.
                    return fitsInt() ? ColKind.Int : ColKind.BigInt;
                case MySqlDbType.Decimal: case MySqlDbType.NewDecimal:
                    return (c.NumericScale ?? 0) == 0 && fitsInt() ? ColKind.Int : ColKind.Decimal;
                case MySqlDbType.Float: case MySqlDbType.Double: return ColKind.Float;
                case MySqlDbType.DateTime: case MySqlDbType.Date: case MySqlDbType.Timestamp: case MySqlDbType.Newdate:
                    return ColKind.DateTime;
                case MySqlDbType.Binary: case MySqlDbType.VarBinary: case MySqlDbType.TinyBlob: case MySqlDbType.Blob:
                case MySqlDbType.MediumBlob: case MySqlDbType.LongBlob:
                    return (c.ColumnSize ?? int.MaxValue) <= 8000 ? ColKind.VarBinary : ColKind.VarBinaryMax;
                default:
                    return (c.ColumnSize ?? int.MaxValue) <= 4000 ? ColKind.NVarChar : ColKind.NVarCharMax;
            }
        }

        void Transaction(byte[] p, TokenWriter w)
        {
            var r = new TdsReader(p, 0);
            r.SkipAllHeaders();
            ushort request = r.UShort();
            var descriptor = BitConverter.GetBytes(txId);
            try
            {
                switch (request)
                {
                    case 5: // begin
                        // A begin while a transaction is open rolls that one back, where SQL
                        // Server would nest it and raise @@TRANCOUNT. The isolation level in the
                        // request is not read.
                        tx?.Rollback();
                        tx = db.BeginTransaction();
                        txId = Interlocked.Increment(ref txCounter);
                        w.EnvChangeBytes(8, BitConverter.GetBytes(txId), new byte[0]);
                        break;
                    case 7: // commit
                        tx?.Commit(); tx = null;
                        w.EnvChangeBytes(9, new byte[0], descriptor);
                        break;
                    case 8: // rollback
                        tx?.Rollback(); tx = null;
                        w.EnvChangeBytes(10, new byte[0], descriptor);
                        break;
                    default:
                        // Save points and the distributed-transaction requests that SQL Server
                        // supports end here with error 3933.
                        w.Error(3933, "Transaction manager request " + request + " is not supported.");
                        w.Done(0xFD, TokenWriter.DoneError, 0, 0);
                        return;
                }
                w.Done(0xFD, 0, 0, 0);
            }
            catch (MySqlException e)
            {
                tx = null;
                w.Error(ErrorNumber(e.Number), e.Message);
                w.Done(0xFD, TokenWriter.DoneError, 0, 0);
            }
        }
    }
}

// A stand-in for Microsoft SQL Server, written for this project. It listens for TDS 7.4 on
// 127.0.0.1:1433 and hands every statement, rewritten from the T-SQL that LPWAS and its schema
// use into MariaDB's dialect (TSql below), to a private MariaDB through MySqlConnector.
//   dotnet SqlServer.dll "Server=127.0.0.1;Port=3307"
//       serves TDS; the user, password and database of each LOGIN7 open its MariaDB connection.
//   dotnet SqlServer.dll "Server=...;User ID=...;Password=...;Database=..." schema.sql
//       runs the GO batches of schema.sql and exits.
// It knows PRELOGIN (no encryption), LOGIN7, SQL batches, RPC sp_executesql, transaction
// manager requests and attention; MariaDB errors go back as ERROR tokens (SqlException).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

static class Program
{
    const string Options = ";AllowUserVariables=true;NoBackslashEscapes=true;ConvertZeroDateTime=true;DefaultCommandTimeout=0";
    // T-SQL keeps backslashes in literals; strict mode stays off, as SQL Server turns '' into 0.
    internal const string Mode = "SET SESSION sql_mode='NO_BACKSLASH_ESCAPES,NO_ENGINE_SUBSTITUTION'";

    static int Main(string[] args)
    {
        if (args.Length > 1)
        {
            using var con = Open(args[0]);
            foreach (string batch in Regex.Split(File.ReadAllText(args[1]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                foreach (string st in TSql.Translate(batch))
                    new MySqlCommand(st, con).ExecuteNonQuery();
            return 0;
        }
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, args[0]).Run()) { IsBackground = true }.Start();
        }
    }

    internal static MySqlConnection Open(string cs)
    {
        var con = new MySqlConnection(cs + Options);
        con.Open();
        new MySqlCommand(Mode, con).ExecuteNonQuery();
        return con;
    }
}

/// <summary>Rewrites a T-SQL batch into MariaDB statements.</summary>
static class TSql
{
    const RegexOptions I = RegexOptions.IgnoreCase;

    public static List<string> Translate(string sql)
    {
        // String literals are set aside first, so that nothing below looks inside them.
        var lits = new List<string>();
        string m = Regex.Replace(sql, @"(?:\bN)?'(?:[^']|'')*'|--[^\n]*|/\*.*?\*/", x =>
        {
            if (x.Value[0] == '-' || x.Value[0] == '/') return " ";
            lits.Add(x.Value);
            return "\u0001" + (lits.Count - 1) + "\u0002";
        }, RegexOptions.Singleline);
        m = Regex.Replace(m, @"\[([^\]]*)\]", "`$1`");
        m = Regex.Replace(m, @"\bgetdate\s*\(\s*\)", "NOW(3)", I);
        m = Regex.Replace(m, @"\bisnull\s*\(", "IFNULL(", I);
        m = Regex.Replace(m, @"\bscope_identity\s*\(\s*\)|@@identity\b", "LAST_INSERT_ID()", I);
        m = Convert(m);
        var list = new List<string>();
        foreach (string part in m.Split(';'))
        {
            string st = part.Trim();
            if (st == "") continue;
            if (Regex.IsMatch(st, @"^(create|alter)\b", I))
            {
                st = Regex.Replace(st, @"\bidentity\s*\(\s*\d+\s*,\s*\d+\s*\)", "AUTO_INCREMENT", I);
                st = Regex.Replace(st, @"\bn?(?:varchar\s*\(\s*max\s*\)|text\b)", "LONGTEXT", I);
                st = Regex.Replace(st, @"\bn(var)?char\b", "$1CHAR", I);
                st = Regex.Replace(st, @"\bbit\b", "TINYINT(1)", I);
                st = Regex.Replace(st, @"\bdatetime\b", "DATETIME(3)", I);
            }
            list.Add(Regex.Replace(st, "\u0001(\\d+)\u0002", x => lits[int.Parse(x.Groups[1].Value)]));
        }
        return list;
    }

    /// <summary>CONVERT(type, expr[, style]) to CAST; style 120 to text is 'yyyy-mm-dd hh:mi:ss'.</summary>
    static string Convert(string m)
    {
        Match x;
        while ((x = Regex.Match(m, @"\bconvert\s*\(", I)).Success)
        {
            var args = new List<string>();
            int i = x.Index + x.Length, start = i, depth = 0;
            for (; depth >= 0; i++)
            {
                char c = m[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                if ((c == ',' && depth == 0) || depth < 0) { args.Add(m.Substring(start, i - start).Trim()); start = i + 1; }
            }
            string type = args[0].ToLowerInvariant(), e = args[1];
            string rep = type.Contains("char")
                ? (args.Count > 2 && args[2] == "120" ? "DATE_FORMAT(" + e + ", '%Y-%m-%d %H:%i:%s')" : "CAST(" + e + " AS CHAR)")
                : "CAST(" + e + " AS " + type + ")";
            m = m.Substring(0, x.Index) + rep + m.Substring(i);
        }
        return m;
    }
}

/// <summary>One TDS connection and its MariaDB connection.</summary>
class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
    const int DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
    const int MORE = 1, ERROR = 2, COUNT = 0x10;

    readonly TcpClient client;
    readonly Stream net;
    readonly string server;
    MySqlConnection db;
    int packetSize = 4096;
    long txId;
    MemoryStream o = new MemoryStream();

    public Session(TcpClient client, string server)
    {
        this.client = client;
        client.NoDelay = true;
        net = client.GetStream();
        this.server = server;
    }

    public void Run()
    {
        try
        {
            byte type, status;
            byte[] msg;
            while ((msg = Read(out type, out status)) != null)
            {
                try
                {
                    // On a reset request this stub only rolls back an open transaction. SQL
                    // Server's connection reset also clears session state such as SET options and
                    // temporary tables.
                    if ((status & 0x08) != 0 && txId != 0)     // a pooled connection is reset
                    {
                        txId = 0;
                        new MySqlCommand("ROLLBACK", db).ExecuteNonQuery();
                    }
                    switch (type)
                    {
                        case 0x12: Prelogin(); break;
                        case 0x10: if (!Login(msg)) return; break;
                        case 0x01: Exec(Encoding.Unicode.GetString(msg, Headers(msg), msg.Length - Headers(msg)), null, false); break;
                        case 0x03: Rpc(msg); break;
                        case 0x0E: Tm(U16(msg, Headers(msg))); break;
                        // Attention gets a DONE with the attention flag, but each request has
                        // already run to its end, so nothing is cancelled. SQL Server, by
                        // contrast, stops the running batch.
                        case 0x06: Done(DONE, 0x20, 0, 0); break;
                        default: throw new InvalidDataException("TDS packet type " + type);
                    }
                }
                catch (Exception e) when (!(e is IOException))
                {
                    o = new MemoryStream();
                    Error(50000, 16, e.Message);
                    Done(DONE, ERROR, 0, 0);
                }
                Send(0x04);
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
        }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    // ---- packets ----

    byte[] Read(out byte type, out byte status)
    {
        var buf = new MemoryStream();
        var h = new byte[8];
        type = status = 0;
        do
        {
            if (!Fill(h)) return null;
            type = h[0];
            status = h[1];
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(body)) return null;
            buf.Write(body, 0, body.Length);
        } while ((status & 1) == 0);
        return buf.ToArray();
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r)
            if ((r = net.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    void Send(byte type)
    {
        byte[] data = o.ToArray();
        o = new MemoryStream();
        int max = packetSize - 8, pos = 0;
        do
        {
            int n = Math.Min(max, data.Length - pos), len = n + 8;
            var packet = new byte[len];
            packet[0] = type;
            packet[1] = (byte)(pos + n == data.Length ? 1 : 0);
            packet[2] = (byte)(len >> 8);
            packet[3] = (byte)len;
            packet[6] = 1;
            Buffer.BlockCopy(data, pos, packet, 8, n);
            net.Write(packet, 0, len);
            pos += n;
        } while (pos < data.Length);
    }

    static int U16(byte[] b, int p) { return b[p] | b[p + 1] << 8; }
    static int I32(byte[] b, int p) { return BitConverter.ToInt32(b, p); }
    static int Headers(byte[] b) { return I32(b, 0); }   // ALL_HEADERS: skipped whole

    void B(params byte[] b) { o.Write(b, 0, b.Length); }
    void W16(int v) { B((byte)v, (byte)(v >> 8)); }
    void W32(long v) { B(BitConverter.GetBytes((int)v)); }
    void W64(long v) { B(BitConverter.GetBytes(v)); }
    void BVar(string s) { B((byte)s.Length); B(Encoding.Unicode.GetBytes(s)); }

    // ---- login ----

    void Prelogin()
    {
        // VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, MARS; each entry: token, offset, length
        B(0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF);
        B(15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0);
    }

    bool Login(byte[] m)
    {
        packetSize = I32(m, 8);
        string Field(int at) { return Encoding.Unicode.GetString(m, U16(m, at), U16(m, at + 2) * 2); }
        byte[] pw = new byte[U16(m, 46) * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            int b = m[U16(m, 44) + i] ^ 0xA5;
            pw[i] = (byte)(b << 4 | b >> 4);
        }
        string user = Field(40), database = Field(68);
        try
        {
            db = Program.Open(server + ";User ID=" + user + ";Password=" + Encoding.Unicode.GetString(pw) + ";Database=" + database);
        }
        catch (Exception e)
        {
            Error(18456, 14, "Login failed for user '" + user + "'. " + e.Message);
            Done(DONE, ERROR, 0, 0);
            Send(0x04);
            return false;
        }
        EnvChange(1, Encoding.Unicode.GetBytes(database), Encoding.Unicode.GetBytes("master"), true);
        EnvChange(7, Collation, new byte[0], false);
        EnvChange(4, Encoding.Unicode.GetBytes(packetSize.ToString()), Encoding.Unicode.GetBytes("4096"), true);
        byte[] prog = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        B(0xAD);
        W16(10 + prog.Length);
        B(1, 0x74, 0, 0, 4, (byte)(prog.Length / 2));
        B(prog);
        B(15, 0, 0x07, 0xD0);
        Done(DONE, 0, 0, 0);
        return true;
    }

    void EnvChange(int type, byte[] now, byte[] old, bool chars)
    {
        B(0xE3);
        W16(3 + now.Length + old.Length);
        B((byte)type, (byte)(chars ? now.Length / 2 : now.Length));
        B(now);
        B((byte)(chars ? old.Length / 2 : old.Length));
        B(old);
    }

    void Done(int token, int status, int cmd, long count)
    {
        B((byte)token);
        W16(status);
        W16(cmd);
        W64(count);
    }

    void Error(int number, int cls, string text)
    {
        byte[] t = Encoding.Unicode.GetBytes(text), srv = Encoding.Unicode.GetBytes("lpwas");
        B(0xAA);
        W16(4 + 1 + 1 + 2 + t.Length + 1 + srv.Length + 1 + 4);
        W32(number);
        B(1, (byte)cls);
        W16(t.Length / 2);
        B(t);
        B((byte)(srv.Length / 2));
        B(srv);
        B(0);
        W32(1);
    }

    // ---- requests ----

    /// <summary>Transaction manager request: 5 begin, 7 commit, 8 rollback.</summary>
    void Tm(int request)
    {
        byte[] id = BitConverter.GetBytes(txId);
        if (request == 5)
        {
            new MySqlCommand("START TRANSACTION", db).ExecuteNonQuery();
            id = BitConverter.GetBytes(txId = Environment.TickCount64);
            EnvChange(8, id, new byte[0], false);
        }
        else if (request == 7 || request == 8)
        {
            new MySqlCommand(request == 7 ? "COMMIT" : "ROLLBACK", db).ExecuteNonQuery();
            EnvChange(request == 7 ? 9 : 10, new byte[0], id, false);
            txId = 0;
        }
        Done(DONE, 0, 0, 0);
    }

    /// <summary>RPC: only sp_executesql (statement, declarations, then the named values).</summary>
    void Rpc(byte[] m)
    {
        int p = Headers(m), len = U16(m, p);
        p += 2;
        string proc = "sp_executesql";
        if (len == 0xFFFF) { if (U16(m, p) != 10) proc = "#" + U16(m, p); p += 2; }
        else { proc = Encoding.Unicode.GetString(m, p, len * 2); p += len * 2; }
        p += 2;
        var prms = new List<MySqlParameter>();
        while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
        {
            string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
            p += 1 + m[p] * 2 + 1;
            prms.Add(new MySqlParameter(name, Value(m, ref p)));
        }
        // Any procedure other than sp_executesql gets error 2812, which SQL Server raises only for
        // procedures it does not have.
        if (!proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || prms.Count == 0)
        {
            Error(2812, 16, "Could not find stored procedure '" + proc + "'.");
            Done(DONEPROC, ERROR, 0, 0);
            return;
        }
        Exec((string)prms[0].Value, prms.GetRange(Math.Min(2, prms.Count), Math.Max(0, prms.Count - 2)), true);
    }

    /// <summary>Reads one parameter value after its TYPE_INFO, as SqlClient sends them.</summary>
    static object Value(byte[] m, ref int p)
    {
        byte t = m[p++];
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F:       // INTN, BITN, FLTN, DATETIMN
                {
                    int n = m[++p];
                    int at = ++p;
                    p += n;
                    if (n == 0) return DBNull.Value;
                    if (t == 0x68) return m[at] != 0;
                    if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                    if (t == 0x6F)
                        return n == 4 ? new DateTime(1900, 1, 1).AddDays(U16(m, at)).AddMinutes(U16(m, at + 2))
                            : new DateTime(1900, 1, 1).AddDays(I32(m, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(m, at + 4) * 10 / 3.0));
                    return n == 1 ? m[at] : n == 2 ? BitConverter.ToInt16(m, at) : n == 4 ? I32(m, at) : (object)BitConverter.ToInt64(m, at);
                }
            case 0x6A: case 0x6C:                               // DECIMALN, NUMERICN
                {
                    byte scale = m[p + 2];
                    int n = m[p + 3], at = p + 4;
                    p = at + n;
                    if (n == 0) return DBNull.Value;
                    var v = new int[4];
                    Buffer.BlockCopy(m, at + 1, v, 0, Math.Min(n - 1, 12));
                    return new decimal(v[0], v[1], v[2], m[at] == 0, scale);
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:   // (N)(VAR)CHAR, (VAR)BINARY
                {
                    int max = U16(m, p);
                    p += t == 0xA5 || t == 0xAD ? 2 : 7;
                    var data = new MemoryStream();
                    if (max == 0xFFFF)
                    {
                        if (BitConverter.ToInt64(m, p) == -1) { p += 8; return DBNull.Value; }
                        for (p += 8; I32(m, p) != 0; p += 4 + I32(m, p)) data.Write(m, p + 4, I32(m, p));
                        p += 4;
                    }
                    else
                    {
                        int n = U16(m, p);
                        p += 2;
                        if (n == 0xFFFF) return DBNull.Value;
                        data.Write(m, p, n);
                        p += n;
                    }
                    byte[] b = data.ToArray();
                    return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : t == 0xA7 || t == 0xAF ? Encoding.Latin1.GetString(b) : (object)b;
                }
            default:
                throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
        }
    }

    /// <summary>Runs a batch statement by statement: a result set, or a row count, per statement.</summary>
    void Exec(string sql, List<MySqlParameter> prms, bool rpc)
    {
        int token = rpc ? DONEINPROC : DONE;
        string st = sql;
        try
        {
            foreach (string s in TSql.Translate(sql))
            {
                st = s;
                var cmd = new MySqlCommand(s, db);
                if (prms != null)
                    foreach (MySqlParameter p in prms) cmd.Parameters.Add(p.Clone());
                using var r = cmd.ExecuteReader();
                if (r.FieldCount > 0) Done(token, MORE | COUNT, 0xC1, Rows(r));
                else Done(token, MORE | (r.RecordsAffected >= 0 ? COUNT : 0), 0xC5, Math.Max(0, r.RecordsAffected));
            }
        }
        catch (Exception e) when (!(e is IOException))
        {
            // An error ends the batch at the failing statement and sends MariaDB's error number.
            // SQL Server goes on with later statements after most statement-level errors and uses
            // its own numbers.
            Console.Error.WriteLine(e.Message + "\n    " + st);
            Error(e is MySqlException me ? me.Number : 50000, 16, e.Message);
            Done(token, MORE | ERROR, 0, 0);
        }
        if (rpc)
        {
            // The return status is always 0 and output parameters are never sent back, so OUTPUT
            // values of sp_executesql stay unset, unlike SQL Server.
            B(0x79);
            W32(0);
        }
        Done(rpc ? DONEPROC : DONE, 0, 0, 0);
    }

    /// <summary>COLMETADATA and ROWs: int, bit, float, datetime, nvarchar(4000) or nvarchar(max).</summary>
    long Rows(MySqlDataReader r)
    {
        int n = r.FieldCount;
        var kind = new char[n];
        var schema = r.GetColumnSchema();
        B(0x81);
        W16(n);
        for (int i = 0; i < n; i++)
        {
            Type t = r.GetFieldType(i);
            W32(0);
            W16(1);
            // Only five wire types are used: every integer as 4-byte INTN, decimals as 8-byte
            // floats, and anything that is not bool or DateTime as nvarchar. Readers therefore see
            // other types than SQL Server sends for bigint, decimal or binary columns.
            if (t == typeof(bool)) { kind[i] = 'b'; B(0x68, 1); }
            else if (t.IsPrimitive && t != typeof(double) && t != typeof(float)) { kind[i] = 'i'; B(0x26, 4); }
            else if (t == typeof(double) || t == typeof(float) || t == typeof(decimal)) { kind[i] = 'f'; B(0x6D, 8); }
            else if (t == typeof(DateTime)) { kind[i] = 'd'; B(0x6F, 8); }
            else
            {
                int? size = schema[i].ColumnSize;
                kind[i] = size <= 4000 ? 's' : 'm';
                B(0xE7);
                W16(size <= 4000 ? Math.Max(1, size.Value) * 2 : 0xFFFF);
                B(Collation);
            }
            BVar(r.GetName(i));
        }
        long rows = 0;
        for (; r.Read(); rows++)
        {
            B(0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = r.GetValue(i);
                if (v is DateTime dt && dt.Year < 1753) v = DBNull.Value;
                bool nul = v is DBNull;
                switch (kind[i])
                {
                    case 'b': if (nul) B(0); else B(1, (byte)((bool)v ? 1 : 0)); break;
                    case 'i': if (nul) B(0); else { B(4); W32(System.Convert.ToInt64(v)); } break;
                    case 'f': if (nul) B(0); else { B(8); B(BitConverter.GetBytes(System.Convert.ToDouble(v))); } break;
                    case 'd':
                        if (nul) { B(0); break; }
                        var d = (DateTime)v;
                        long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                        B(8);
                        W32((d.Date - new DateTime(1900, 1, 1)).Days + ticks / 25920000);
                        W32(ticks % 25920000);
                        break;
                    default:
                        byte[] s = nul ? null : Encoding.Unicode.GetBytes(v is byte[] b ? Encoding.UTF8.GetString(b) : System.Convert.ToString(v, CultureInfo.InvariantCulture));
                        if (kind[i] == 's') { W16(nul ? 0xFFFF : s.Length); if (!nul) B(s); }
                        else if (nul) W64(-1);
                        else
                        {
                            W64(s.Length);
                            if (s.Length > 0) { W32(s.Length); B(s); }
                            W32(0);
                        }
                        break;
                }
            }
        }
        return rows;
    }
}

// STAND-IN FOR SQL SERVER, NOT THE REAL SERVER. A small TDS 7.4 front end that accepts the
// requests System.Data.SqlClient (Mono 6.8 / corefx, managed SNI) and EF6 send (PRELOGIN without
// TLS, LOGIN7, SQL batches, sp_executesql RPCs, transaction manager requests) and hands each
// statement, rewritten by Rewrite.cs from T-SQL, to PostgreSQL through Npgsql. Results go back as
// the TDS types SQL Server would send. Only what this project's code uses is implemented.
// Usage: SqlServer [--port 1433] [--schema db/schema.sql] [--pg "npgsql connection string"]
//                  [--db EasyGestionEmpresarial] [--log]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using Npgsql;
using NpgsqlTypes;

static class Program
{
    public static string Pg = "Host=/tmp/comercial-pg;Port=5433;Username=postgres;Database=comercial", MainDb = "EasyGestionEmpresarial";
    public static bool Log;

    static void Main(string[] a)
    {
        int port = 1433; string schema = null;
        for (int i = 0; i < a.Length; i++)
            switch (a[i])
            {
                case "--port": port = int.Parse(a[++i]); break;
                case "--schema": schema = a[++i]; break;
                case "--pg": Pg = a[++i]; break;
                case "--db": MainDb = a[++i]; break;
                case "--log": Log = true; break;
                default: if (int.TryParse(a[i], out var p)) port = p; break;
            }
        AppContext.SetSwitch("Npgsql.EnableSqlRewriting", false); // raw SQL, $1..$n placeholders
        Names.LoadSchema(schema);
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.Error.WriteLine($"TDS stand-in (over PostgreSQL) listening on 127.0.0.1:{port}");
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new Session(c).Run()) { IsBackground = true }.Start();
        }
    }
}

// A parameter of an RPC: its text form is sent to PostgreSQL with an unknown type, so that
// PostgreSQL infers the type from context (SQL Server's implicit conversions).
class P { public string Name, Text; public bool IsStr; }

// Token stream writer (little endian).
class W
{
    public MemoryStream M = new MemoryStream();
    public int LastDone = -1;
    public void B(int b) => M.WriteByte((byte)b);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Bytes(byte[] b) => M.Write(b, 0, b.Length);
    public void Str(string s) => Bytes(Encoding.Unicode.GetBytes(s));
    public void BV(string s) { B(s.Length); Str(s); }
    public void Done(int tok, int status, int cmd, long count)
    { B(tok); LastDone = (int)M.Position; U16(status); U16(cmd); I64(count); }
    public void Env(int type, byte[] nw, byte[] old, bool chars = false)
    {
        B(0xE3); U16(3 + nw.Length + old.Length); B(type);
        B(chars ? nw.Length / 2 : nw.Length); Bytes(nw); B(chars ? old.Length / 2 : old.Length); Bytes(old);
    }
    /// <summary>
    /// Server name, procedure name and line number in this error token are fixed values, not the
    /// server, procedure and line SQL Server reports.
    /// </summary>
    public void Error(string msg, int num = 50000, int cls = 16)
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        B(0xAA); U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + 12 + 1 + 4);
        I32(num); B(1); B(cls); U16(msg.Length); Str(msg); BV("PGTDSSTUB"); BV(""); I32(1);
    }
}

class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static long txSeq;
    readonly TcpClient tcp; Stream s; NpgsqlConnection pg;
    int packetSize = 4096; byte pktId; bool inTx; long txId; string db;

    public Session(TcpClient c) { tcp = c; }

    public void Run()
    {
        try
        {
            s = tcp.GetStream();
            while (true)
            {
                var (type, status, msg) = Read();
                if (msg == null) break;
                // The reset-connection flag only rolls back an open transaction in this stub, and
                // the reset-keep-transaction flag changes nothing, whereas SQL Server resets the
                // whole session state (temporary objects, SET options and the like) on either
                // flag.
                if ((status & 0x18) != 0 && type != 0x12 && type != 0x10) Reset((status & 0x08) != 0);
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: Login(msg); break;
                    case 0x01: Batch(msg); break;
                    case 0x03: Rpc(msg); break;
                    case 0x0E: Tm(msg); break;
                    case 0x06: { var w = new W(); w.Done(0xFD, 0x20, 0, 0); Send(w); break; }
                    default: throw new Exception("unsupported TDS packet type " + type);
                }
            }
        }
        catch (Exception e) { if (!(e is IOException)) Console.Error.WriteLine("session: " + e); }
        finally { try { if (inTx) Sql("ROLLBACK"); pg?.Dispose(); } catch { } tcp.Close(); }
    }

    (int, int, byte[]) Read()
    {
        var h = new byte[8]; var ms = new MemoryStream(); int type = -1, status = 0;
        while (true)
        {
            if (!Full(h)) return (0, 0, null);
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Full(body)) return (0, 0, null);
            if (type < 0) { type = h[0]; status = h[1]; }
            ms.Write(body, 0, body.Length);
            if ((h[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    bool Full(byte[] b)
    {
        for (int o = 0, n; o < b.Length; o += n)
            if ((n = s.Read(b, o, b.Length - o)) <= 0) return false;
        return true;
    }

    void Send(W w, int type = 4)
    {
        var d = w.M.ToArray(); int off = 0, max = packetSize - 8;
        do
        {
            int n = Math.Min(max, d.Length - off); bool last = off + n >= d.Length;
            s.Write(new byte[] { (byte)type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, pktId++, 0 }, 0, 8);
            s.Write(d, off, n); off += n;
        } while (off < d.Length);
        s.Flush();
    }

    void Prelogin()
    {
        // options VERSION, ENCRYPTION (NOT_SUP), INSTOPT, MARS; terminator; then data
        var w = new W();
        int off = 4 * 5 + 1;
        foreach (var (tok, len) in new[] { (0, 6), (1, 1), (2, 1), (4, 1) })
        { w.B(tok); w.B(off >> 8); w.B(off); w.B(0); w.B(len); off += len; }
        w.B(0xFF);
        // Encryption is answered as not supported, so a client that requires TLS cannot connect,
        // while SQL Server can negotiate TLS during PRELOGIN.
        w.Bytes(new byte[] { 13, 0, 0x13, 0x88, 0, 0 }); w.B(2); w.B(0); w.B(0);
        Send(w);
    }

    void Login(byte[] m)
    {
        // Only the packet size and database name are read from LOGIN7; the user name and password
        // are never checked, unlike SQL Server, which rejects bad credentials with error 18456.
        packetSize = Math.Clamp(BitConverter.ToInt32(m, 8), 512, 32767);
        int ib = BitConverter.ToUInt16(m, 68), cch = BitConverter.ToUInt16(m, 70);
        db = cch > 0 ? Encoding.Unicode.GetString(m, ib, cch * 2) : Program.MainDb;
        var w = new W();
        try
        {
            pg = new NpgsqlConnection(Program.Pg);
            pg.Open();
            Sql("SET search_path TO " + Rewrite.SchemaOf(db, "dbo") + ", public");
            Names.LoadTypes(pg);
        }
        catch (Exception e)
        {
            w.Error("Login failed: " + e.Message, 18456, 14); w.Done(0xFD, 2, 0, 0); Send(w); throw;
        }
        w.Env(1, Encoding.Unicode.GetBytes(db), Encoding.Unicode.GetBytes("master"), true);
        w.Env(7, Collation, new byte[0]);
        const string prog = "Microsoft SQL Server";
        w.B(0xAD); w.U16(1 + 4 + 1 + prog.Length * 2 + 4);
        w.B(1); w.Bytes(new byte[] { 0x74, 0, 0, 4 }); w.BV(prog); w.Bytes(new byte[] { 13, 0, 0x13, 0x88 });
        var ps = Encoding.Unicode.GetBytes(packetSize.ToString());
        w.Env(4, ps, ps, true);
        w.Done(0xFD, 0, 0, 0);
        Send(w);
    }

    void Sql(string sql) { using var c = new NpgsqlCommand(sql, pg); c.ExecuteNonQuery(); }

    void Reset(bool tx)
    {
        if (tx && inTx) { try { Sql("ROLLBACK"); } catch { } inTx = false; }
    }

    // ---- transactions -------------------------------------------------------------------
    void Tm(byte[] m)
    {
        int pos = BitConverter.ToInt32(m, 0), req = BitConverter.ToUInt16(m, pos);
        var w = new W();
        try
        {
            if (req == 5) Tx(w, 1);
            else if (req == 7) Tx(w, 2);
            else if (req == 8) Tx(w, 3);
            else throw new Exception("unsupported transaction request " + req);
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { w.Error(e.Message); w.Done(0xFD, 2, 0, 0); }
        Send(w);
    }

    void Tx(W w, int op)
    {
        var id = BitConverter.GetBytes(txId);
        if (op == 1)
        {
            if (inTx) throw new Exception("A transaction is already open on this connection.");
            Sql("BEGIN"); inTx = true; txId = Interlocked.Increment(ref txSeq);
            w.Env(8, BitConverter.GetBytes(txId), new byte[0]);
            return;
        }
        if (!inTx) throw new Exception("The " + (op == 2 ? "COMMIT" : "ROLLBACK") + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        inTx = false;
        Sql(op == 2 ? "COMMIT" : "ROLLBACK");
        w.Env(op == 2 ? 9 : 10, new byte[0], id);
    }

    // ---- SQL batch and RPC --------------------------------------------------------------
    void Batch(byte[] m)
    {
        int hl = BitConverter.ToInt32(m, 0);
        var w = new W();
        Exec(w, Encoding.Unicode.GetString(m, hl, m.Length - hl), new List<P>(), false);
        if (w.LastDone < 0) w.Done(0xFD, 0, 0, 0);
        else { var b = w.M.GetBuffer(); b[w.LastDone] &= 0xFE; } // last DONE: no DONE_MORE
        Send(w);
    }

    void Rpc(byte[] m)
    {
        int pos = BitConverter.ToInt32(m, 0);
        var w = new W();
        while (pos < m.Length)
        {
            int nl = BitConverter.ToUInt16(m, pos); pos += 2; string name;
            if (nl == 0xFFFF) { name = "#" + BitConverter.ToUInt16(m, pos); pos += 2; }
            else { name = Encoding.Unicode.GetString(m, pos, nl * 2); pos += nl * 2; }
            pos += 2; // option flags
            var ps = new List<P>();
            while (pos < m.Length && m[pos] != 0x80 && m[pos] != 0xFE && m[pos] != 0xFF) ps.Add(Param(m, ref pos));
            bool more = pos < m.Length;
            if (more) pos++;
            bool ok;
            // Only sp_executesql is run; any other stored procedure, which SQL Server would
            // execute, gets an error and a failing return status.
            if ((name == "#10" || name.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)) && ps.Count > 0)
                ok = Exec(w, ps[0].Text, ps.Skip(2).ToList(), true);
            else { w.Error("Stand-in supports only sp_executesql, not " + name); ok = false; }
            w.B(0x79); w.I32(ok ? 0 : -6);
            w.Done(0xFE, (more ? 1 : 0) | (ok ? 0 : 2), 0, 0);
        }
        Send(w);
    }

    bool Exec(W w, string text, List<P> ps, bool rpc)
    {
        int tok = rpc ? 0xFF : 0xFD;
        List<Stmt> sts;
        try { sts = Rewrite.Translate(text, ps); }
        catch (Exception e) { Fail(w, tok, e.Message, text, null); return false; }
        foreach (var st in sts)
        {
            if (Program.Log) Console.Error.WriteLine("SQL> " + st.Sql);
            if (st.Ignore) continue;
            if (st.Tx != 0)
            {
                try { Tx(w, st.Tx); w.Done(tok, 1, 0, 0); continue; }
                catch (Exception e) { Fail(w, tok, e.Message, text, null); return false; }
            }
            bool sp = inTx;
            try
            {
                // Inside a transaction each statement gets its own savepoint, so a failing
                // statement leaves the transaction usable as SQL Server does for most statement
                // errors, where PostgreSQL alone would abort the whole transaction.
                if (sp) Sql("SAVEPOINT tds_stmt");
                Run(w, st, ps, tok);
                if (sp) Sql("RELEASE SAVEPOINT tds_stmt");
            }
            catch (Exception e)
            {
                if (sp) try { Sql("ROLLBACK TO SAVEPOINT tds_stmt"); Sql("RELEASE SAVEPOINT tds_stmt"); } catch { }
                Fail(w, tok, e is PostgresException pe ? pe.MessageText : e.Message, text, st.Sql);
                return false;
            }
        }
        return true;
    }

    void Fail(W w, int tok, string msg, string text, string sql)
    {
        Console.Error.WriteLine($"ERROR {msg}\n  T-SQL: {text}\n  PG: {sql}");
        // Every failure goes out as error 50000 with severity 16, while SQL Server sends the
        // number and severity of the actual error.
        w.Error(msg); w.Done(tok, 2 | 1, 0, 0);
    }

    static readonly Dictionary<string, int> Cmd = new Dictionary<string, int>
    { ["SELECT"] = 0xC1, ["INSERT"] = 0xC3, ["DELETE"] = 0xC4, ["UPDATE"] = 0xC5 };

    void Run(W w, Stmt st, List<P> ps, int tok)
    {
        using var c = new NpgsqlCommand(st.Sql, pg);
        foreach (var k in st.Params)
            c.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object)ps[k].Text ?? DBNull.Value });
        Cmd.TryGetValue(st.Kind, out int cmd);
        using var r = c.ExecuteReader();
        if (r.FieldCount == 0) { r.Close(); w.Done(tok, cmd != 0 ? 0x11 : 1, cmd, Math.Max(0, r.RecordsAffected)); return; }
        var cols = Enumerable.Range(0, r.FieldCount).Select(i => new Col(r, i, st.Orig)).ToArray();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var v = new object[cols.Length];
            for (int i = 0; i < v.Length; i++) v[i] = r.IsDBNull(i) ? null : cols[i].Get(r, i);
            rows.Add(v);
        }
        r.Close();
        if (st.Kind == "INSERT") w.Done(tok, 0x11, cmd, rows.Count); // EF6: INSERT then SELECT of the key
        for (int i = 0; i < cols.Length; i++) cols[i].Fit(rows.Select(x => x[i]));
        w.B(0x81); w.U16(cols.Length);
        foreach (var col in cols) col.Meta(w);
        foreach (var row in rows) { w.B(0xD1); for (int i = 0; i < cols.Length; i++) cols[i].Value(w, row[i]); }
        w.Done(tok, 0x11, 0xC1, rows.Count);
    }

    // ---- parameters (TYPE_INFO + value) -> text ------------------------------------------
    static P Param(byte[] m, ref int p)
    {
        var r = new P();
        int nl = m[p++]; r.Name = Encoding.Unicode.GetString(m, p, nl * 2); p += nl * 2;
        p++; // status flags
        int t = m[p++];
        int U16(ref int q) { q += 2; return BitConverter.ToUInt16(m, q - 2); }
        var inv = CultureInfo.InvariantCulture;
        int fixedLen = t switch { 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, 0x3B => 4, 0x3E => 8, 0x3D => 8, 0x3A => 4, 0x3C => 8, 0x7A => 4, 0x1F => 0, _ => -1 };
        int len, prec = 0, scale = 0, kind = t;
        byte[] v = null;
        if (fixedLen >= 0) { len = fixedLen; kind = t switch { 0x32 => 0x68, 0x3B or 0x3E => 0x6D, 0x3D or 0x3A => 0x6F, 0x3C or 0x7A => 0x6E, _ => 0x26 }; }
        else if (t == 0x28) len = m[p++];
        else if (t is 0x29 or 0x2A or 0x2B) { scale = m[p++]; len = m[p++]; }
        else if (t is 0x24 or 0x26 or 0x68 or 0x6D or 0x6E or 0x6F) { p++; len = m[p++]; }
        else if (t is 0x6A or 0x6C or 0x37 or 0x3F) { p++; prec = m[p++]; scale = m[p++]; len = m[p++]; kind = 0x6A; }
        else if (t is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD)
        {
            int max = U16(ref p);
            if (t is 0xE7 or 0xEF or 0xA7 or 0xAF) p += 5;
            if (max == 0xFFFF) // PLP
            {
                ulong total = BitConverter.ToUInt64(m, p); p += 8;
                if (total == ulong.MaxValue) len = 0xFFFF;
                else
                {
                    var ms = new MemoryStream();
                    for (int cl; (cl = BitConverter.ToInt32(m, p)) != 0; p += 4 + cl) ms.Write(m, p + 4, cl);
                    p += 4; v = ms.ToArray(); len = v.Length;
                }
            }
            else len = U16(ref p);
            if (len == 0xFFFF) len = -1;
        }
        else if (t is 0x63 or 0x23 or 0x22)
        {
            p += 4; if (t != 0x22) p += 5;
            len = BitConverter.ToInt32(m, p); p += 4;
        }
        else throw new Exception("unsupported parameter type 0x" + t.ToString("X2"));
        if (v == null && len >= 0) { v = new byte[len]; Array.Copy(m, p, v, 0, len); p += len; }
        bool nul = v == null || (len == 0 && !(t is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD or 0x63 or 0x23 or 0x22));
        r.IsStr = t is 0xE7 or 0xEF or 0xA7 or 0xAF or 0x63 or 0x23;
        if (nul) return r;
        long Int(int n) { long x = 0; for (int i = n - 1; i >= 0; i--) x = x << 8 | v[i]; return x; }
        DateTime Date(int o) => new DateTime(1, 1, 1).AddDays(v[o] | v[o + 1] << 8 | v[o + 2] << 16);
        switch (kind)
        {
            case 0x26: r.Text = (v.Length switch { 1 => v[0], 2 => (long)BitConverter.ToInt16(v, 0), 4 => BitConverter.ToInt32(v, 0), _ => BitConverter.ToInt64(v, 0) }).ToString(inv); break;
            case 0x68: r.Text = v[0] != 0 ? "1" : "0"; break;
            case 0x6D: r.Text = v.Length == 4 ? BitConverter.ToSingle(v, 0).ToString("R", inv) : BitConverter.ToDouble(v, 0).ToString("R", inv); break;
            case 0x6E: r.Text = (v.Length == 4 ? BitConverter.ToInt32(v, 0) : ((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4))) / 10000m + ""; break;
            case 0x6A: r.Text = DecText(new BigInteger(v.Skip(1).Append((byte)0).ToArray()), scale, v[0] == 0); break;
            case 0x6F:
                var d = v.Length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) * 10000000.0 / 300));
                r.Text = d.ToString("yyyy-MM-dd HH:mm:ss.fff", inv); break;
            case 0x28: r.Text = Date(0).ToString("yyyy-MM-dd", inv); break;
            case 0x29: case 0x2A: case 0x2B:
                int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                var ts = new TimeSpan(Int(tl) * (long)Math.Pow(10, 7 - scale));
                if (t == 0x29) { r.Text = ts.ToString(@"hh\:mm\:ss\.fffffff"); break; }
                var dt = Date(tl) + ts;
                r.Text = dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", inv);
                if (t == 0x2B) r.Text += "+00"; // datetimeoffset carries UTC date and time
                break;
            case 0x24: r.Text = new Guid(v).ToString(); break;
            case 0xA5: case 0xAD: case 0x22: r.Text = "\\x" + Convert.ToHexString(v); break;
            case 0xA7: case 0xAF: case 0x23: r.Text = Encoding.Latin1.GetString(v); break;
            default: r.Text = Encoding.Unicode.GetString(v); break;
        }
        return r;
    }

    public static string DecText(BigInteger u, int scale, bool neg)
    {
        var s = u.ToString().PadLeft(scale + 1, '0');
        if (scale > 0) s = s.Insert(s.Length - scale, ".");
        return (neg ? "-" : "") + s;
    }
}

// A result column: PostgreSQL type -> the TDS type SQL Server would send.
class Col
{
    enum K { Int, Dec, Flt, Bit, Dt, Str, Bin }
    K k; int size, prec, scale; bool fixedScale, plp, dt2; string name;

    public Col(NpgsqlDataReader r, int i, string stmt)
    {
        name = Names.Spell(r.GetName(i), stmt);
        uint oid = r.GetDataTypeOID(i);
        switch (oid)
        {
            case 21: k = K.Int; size = 2; break;
            case 23: case 26: k = K.Int; size = 4; break;
            case 20: k = K.Int; size = 8; break;
            case 700: k = K.Flt; size = 4; break;
            case 701: k = K.Flt; size = 8; break;
            case 16: k = K.Bit; break;
            case 17: k = K.Bin; break;
            case 1082: case 1114: case 1184: k = K.Dt; break;
            case 1700:
                k = K.Dec;
                var mt = System.Text.RegularExpressions.Regex.Match(r.GetDataTypeName(i), @"\((\d+),(\d+)\)");
                if (mt.Success) { prec = Math.Min(38, int.Parse(mt.Groups[1].Value)); scale = Math.Min(prec, int.Parse(mt.Groups[2].Value)); fixedScale = true; }
                break;
            default: k = K.Str; break;
        }
    }

    public object Get(NpgsqlDataReader r, int i) => k switch
    {
        K.Int => size == 2 ? r.GetInt16(i) : size == 4 ? r.GetInt32(i) : (object)r.GetInt64(i),
        K.Dec => r.GetDecimal(i),
        K.Flt => size == 4 ? r.GetFloat(i) : (object)r.GetDouble(i),
        K.Bit => r.GetBoolean(i),
        K.Dt => r.GetDateTime(i),
        K.Bin => r.GetFieldValue<byte[]>(i),
        _ => r.GetValue(i) is var v && v is string sv ? sv : Convert.ToString(v, CultureInfo.InvariantCulture),
    };

    public void Fit(IEnumerable<object> vals)
    {
        if (k == K.Dec && !fixedScale)
        {
            // A numeric column with no declared precision is sent as precision 38, with the
            // largest scale among the values, or 6 when there are no non-null values; SQL Server
            // sends the declared precision and scale.
            scale = vals.Where(v => v != null).Select(v => (int)((decimal)v).Scale).DefaultIfEmpty(6).Max();
            prec = 38;
        }
        if (k == K.Str) plp = vals.Any(v => v != null && ((string)v).Length > 4000);
        if (k == K.Dt) dt2 = vals.Any(v => v != null && ((DateTime)v).Year < 1753);
    }

    public void Meta(W w)
    {
        // Every column is flagged nullable, while SQL Server reports each column's real
        // nullability.
        w.I32(0); w.U16(1); // user type, flags: nullable
        switch (k)
        {
            case K.Int: w.B(0x26); w.B(size); break;
            case K.Dec: w.B(0x6A); w.B(17); w.B(prec); w.B(scale); break;
            case K.Flt: w.B(0x6D); w.B(size); break;
            case K.Bit: w.B(0x68); w.B(1); break;
            // The date type is chosen from the data, datetime2 only when some value lies before
            // 1753 and datetime otherwise, while SQL Server sends the column's declared type
            // whatever the values.
            case K.Dt: if (dt2) { w.B(0x2A); w.B(7); } else { w.B(0x6F); w.B(8); } break;
            // Every text or unmapped column is sent as nvarchar(4000), or as nvarchar(max) only
            // when some value exceeds 4000 characters, instead of its declared type.
            case K.Str: w.B(0xE7); w.U16(plp ? 0xFFFF : 8000); w.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            case K.Bin: w.B(0xA5); w.U16(0xFFFF); break;
        }
        var n = name.Length > 128 ? name.Substring(0, 128) : name;
        w.BV(n);
    }

    public void Value(W w, object v)
    {
        if (v == null)
        {
            if (k == K.Bin || (k == K.Str && plp)) w.I64(-1);
            else if (k == K.Str) w.U16(0xFFFF);
            else w.B(0);
            return;
        }
        switch (k)
        {
            case K.Int: w.B(size); if (size == 2) w.U16((short)v); else if (size == 4) w.I32((int)v); else w.I64((long)v); break;
            case K.Flt: w.B(size); w.Bytes(size == 4 ? BitConverter.GetBytes((float)v) : BitConverter.GetBytes((double)v)); break;
            case K.Bit: w.B(1); w.B((bool)v ? 1 : 0); break;
            case K.Dec:
                {
                    var d = (decimal)v; var bits = decimal.GetBits(d);
                    var u = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                    int sc = (bits[3] >> 16) & 0xFF;
                    if (sc < scale) u *= BigInteger.Pow(10, scale - sc);
                    else if (sc > scale) { var f = BigInteger.Pow(10, sc - scale); u = (u + f / 2) / f; }
                    var b = u.ToByteArray(); var o = new byte[16]; Array.Copy(b, o, Math.Min(16, b.Length));
                    w.B(17); w.B(d < 0 ? 0 : 1); w.Bytes(o); break;
                }
            case K.Dt:
                {
                    var d = (DateTime)v;
                    if (dt2) { w.B(8); long t = d.TimeOfDay.Ticks; w.I32((int)t); w.B((int)(t >> 32)); int dd = (int)(d.Date.Ticks / TimeSpan.TicksPerDay); w.B(dd); w.U16(dd >> 8); break; }
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    long t3 = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (t3 >= 25920000) { days++; t3 = 0; }
                    w.B(8); w.I32(days); w.I32((int)t3); break;
                }
            case K.Str:
                {
                    var bs = Encoding.Unicode.GetBytes((string)v);
                    if (!plp) { w.U16(bs.Length); w.Bytes(bs); break; }
                    w.I64(bs.Length); if (bs.Length > 0) { w.I32(bs.Length); w.Bytes(bs); } w.I32(0); break;
                }
            case K.Bin:
                {
                    var bs = (byte[])v; w.I64(bs.Length); if (bs.Length > 0) { w.I32(bs.Length); w.Bytes(bs); } w.I32(0); break;
                }
        }
    }
}

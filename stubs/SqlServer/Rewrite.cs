// STAND-IN FOR SQL SERVER, NOT THE REAL SERVER: the T-SQL -> PostgreSQL rewriter of the TDS
// front end (Server.cs). Regex based and targeted to the statements this project and EF6 send:
// table hints, [names], TOP, quoted aliases, three-part names, CONVERT/CAST/ISNULL/GETDATE/LEN/
// FORMAT/DATEADD/DATEDIFF/YEAR/MONTH/DAY, '+' on strings, INSERT without INTO, EF6's identity
// insert, @@IDENTITY/SCOPE_IDENTITY, @parameters -> $n. Also the column-name spelling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

class Stmt { public string Orig, Sql, Kind = ""; public List<int> Params = new List<int>(); public bool Ignore; public int Tx; }

class Rewrite
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static readonly HashSet<string> Schemas = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dbo", "com", "cli", "par", "sap", "public", "pg_catalog", "information_schema" };
    static readonly HashSet<string> StrFns = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "upper", "lower", "ltrim", "rtrim", "trim", "substring", "left", "right", "concat", "replace", "to_char", "format" };
    static readonly Regex EfKey = new Regex(@"^\s*SELECT\s+(.+?)\s+FROM\s+.+?WHERE\s+@@ROWCOUNT\s*>\s*0\s+AND\s+.+?=\s*scope_identity\s*\(\s*\)\s*$", I);
    static readonly Regex TopRx = new Regex(@"\bselect(\s+distinct|\s+all)?\s+top\s*(?:\(\s*([^()]+?)\s*\)|(\d+))", I);
    static readonly Regex FnRx = new Regex(@"(?<![\w.$])(convert|cast|isnull|getdate|len|format|dateadd|datediff|year|month|day|scope_identity|count)\s*\(", I);

    readonly List<string> lits = new List<string>();
    readonly List<P> ps;
    Stmt st;

    Rewrite(List<P> ps) { this.ps = ps; }

    public static string SchemaOf(string db, string schema) =>
        (string.Equals(db, Program.MainDb, StringComparison.OrdinalIgnoreCase) ? schema : db + "_" + schema).ToLowerInvariant();

    public static List<Stmt> Translate(string text, List<P> ps)
    {
        var rw = new Rewrite(ps);
        var parts = Split(rw.Mask(text));
        var res = new List<Stmt>();
        for (int i = 0; i < parts.Count; i++)
        {
            var st = rw.st = new Stmt { Orig = parts[i], Kind = Regex.Match(parts[i], @"\w+").Value.ToUpperInvariant() };
            string m = parts[i];
            Match k;
            if (st.Kind == "INSERT" && i + 1 < parts.Count && (k = EfKey.Match(parts[i + 1])).Success)
            { // EF6: INSERT ... SELECT key FROM t WHERE @@ROWCOUNT > 0 AND key = scope_identity()
                m += " RETURNING " + Regex.Replace(k.Groups[1].Value, @"\b\w+\s*\.\s*", "");
                st.Orig += " " + parts[++i];
            }
            // SET statements are skipped, so options such as NOCOUNT or DATEFORMAT have no effect
            // here, whereas SQL Server applies them for the session.
            if (Regex.IsMatch(m, @"^\s*set\s", I)) st.Ignore = true;
            else if (Regex.IsMatch(m, @"^\s*begin\s+tran", I)) st.Tx = 1;
            else if (Regex.IsMatch(m, @"^\s*commit\b", I)) st.Tx = 2;
            else if (Regex.IsMatch(m, @"^\s*rollback\b", I)) st.Tx = 3;
            else st.Sql = rw.Unmask(rw.Conv(m));
            res.Add(st);
        }
        return res;
    }

    // String literals -> §n§, quoted identifiers -> ¤n¤, [word] -> word, comments dropped.
    string Mask(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i], n = i + 1 < s.Length ? s[i + 1] : '\0';
            bool prevW = sb.Length > 0 && (char.IsLetterOrDigit(sb[sb.Length - 1]) || sb[sb.Length - 1] == '_');
            if (c == '\'' || ((c == 'N' || c == 'n') && n == '\'' && !prevW))
            {
                int j = c == '\'' ? i + 1 : i + 2; var v = new StringBuilder();
                for (; j < s.Length; j++)
                {
                    if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') { v.Append('\''); j++; continue; } break; }
                    v.Append(s[j]);
                }
                lits.Add(v.ToString()); sb.Append('§').Append(lits.Count - 1).Append('§'); i = j + 1;
            }
            else if (c == '-' && n == '-') { while (i < s.Length && s[i] != '\n') i++; sb.Append(' '); }
            else if (c == '/' && n == '*') { int j = s.IndexOf("*/", i + 2); i = j < 0 ? s.Length : j + 2; sb.Append(' '); }
            else if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"'; int j = i + 1; var v = new StringBuilder();
                for (; j < s.Length; j++)
                {
                    if (s[j] == close) { if (j + 1 < s.Length && s[j + 1] == close) { v.Append(close); j++; continue; } break; }
                    v.Append(s[j]);
                }
                var id = v.ToString(); i = j + 1;
                if (Regex.IsMatch(id, @"^[A-Za-z_]\w*$"))
                {
                    if (prevW) sb.Append(' ');
                    sb.Append(id);
                    if (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) sb.Append(' ');
                }
                else { lits.Add(id); sb.Append('¤').Append(lits.Count - 1).Append('¤'); }
            }
            else { sb.Append(c); i++; }
        }
        return sb.ToString();
    }

    string Unmask(string m) => Regex.Replace(m, @"([§¤])(\d+)[§¤]", x =>
    {
        var v = lits[int.Parse(x.Groups[2].Value)];
        return x.Groups[1].Value == "§" ? "'" + v.Replace("'", "''") + "'" : "\"" + v.Replace("\"", "\"\"") + "\"";
    });

    // Statement boundaries: ';' or a statement keyword at parenthesis depth 0.
    static List<string> Split(string m)
    {
        var res = new List<string>(); int start = 0, depth = 0; string first = null, prev = null; bool values = false;
        void Add(int end) { var p = m.Substring(start, end - start); if (p.Trim().Length > 0) res.Add(p.Trim()); }
        foreach (Match t in Regex.Matches(m, @"[A-Za-z_]\w*|[();]"))
        {
            string u = t.Value.ToUpperInvariant();
            if (u == "(") depth++;
            else if (u == ")") depth--;
            else if (u == ";") { if (depth == 0) { Add(t.Index); start = t.Index + 1; first = null; values = false; } }
            else if (depth == 0)
            {
                bool split = first != null && u switch
                {
                    "SELECT" => !(prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT") && !(first == "INSERT" && !values) && first != "WITH",
                    "INSERT" or "DELETE" or "UPDATE" => !(prev is "ON" or "FOR" or "THEN"),
                    "SET" => first != "UPDATE" && !(prev is "DELETE" or "UPDATE"),
                    "DECLARE" or "EXEC" or "EXECUTE" or "BEGIN" or "COMMIT" or "ROLLBACK" or "TRUNCATE" or "PRINT" => true,
                    _ => false
                };
                if (split) { Add(t.Index); start = t.Index; first = null; values = false; }
                first ??= u;
                if (u == "VALUES") values = true;
            }
            prev = u;
        }
        Add(m.Length);
        return res;
    }

    string Conv(string m)
    {
        // With the NOLOCK hints dropped, reads never see uncommitted rows, which SQL Server can
        // return under NOLOCK.
        m = Regex.Replace(m, @"\s*\bwith\s*\(\s*nolock\s*\)|\(\s*nolock\s*\)", " ", I);
        m = Regex.Replace(m, @"^(\s*)insert\s+(?!into\b)", "$1INSERT INTO ", I);
        m = Regex.Replace(m, @"(?<=[A-Za-z_]\w*)\.\s+(?=[A-Za-z_])", ".");
        m = Regex.Replace(m, @"(?<![\w.$§¤@])([A-Za-z_]\w*)\.([A-Za-z_]\w*)\.([A-Za-z_]\w*)", x =>
            Schemas.Contains(x.Groups[1].Value) ? x.Value : SchemaOf(x.Groups[1].Value, x.Groups[2].Value) + "." + x.Groups[3].Value);
        m = Regex.Replace(m, @"@@identity\b", "lastval()", I);
        m = Top(m);
        m = Regex.Replace(m, @"(?<![@\w])@(\w+)", x =>
        {
            int k = ps.FindIndex(p => string.Equals(p.Name, x.Value, StringComparison.OrdinalIgnoreCase));
            if (k < 0) return x.Value;
            if (!st.Params.Contains(k)) st.Params.Add(k);
            return "$" + (st.Params.IndexOf(k) + 1);
        });
        m = Calls(m);
        // SERVERPROPERTY answers fixed values for EngineEdition and ProductVersion and NULL for
        // every other property, whereas SQL Server reports the real server's values.
        m = Regex.Replace(m, @"serverproperty\s*\(\s*§(\d+)§\s*\)", x => lits[int.Parse(x.Groups[1].Value)] switch
        { "EngineEdition" => "3", "ProductVersion" => "'13.0.5000.0'", _ => "NULL" }, I);
        m = Regex.Replace(m, @"\bas\s+§(\d+)§", "AS ¤$1¤", I);
        // LIKE always becomes the case-insensitive ILIKE, whereas on SQL Server case sensitivity
        // follows the collation.
        m = Regex.Replace(m, @"\blike\b", "ILIKE", I);
        m = Concat(m);
        m = Regex.Replace(m, @"((?:\w+\.)*\w+)(\s*(?:=|<>|!=|<=|>=|<|>)\s*)(§\d+§)", x => x.Groups[1].Value + x.Groups[2].Value + E(x.Groups[1].Value, x.Groups[3].Value));
        var ins = Regex.Match(m, @"^(\s*INSERT INTO\s+[\w.]+\s*\(([^()]*)\)\s*VALUES\s*\()(.*)\)\s*$", I);
        if (ins.Success)
        {
            var cols = ins.Groups[2].Value.Split(','); var vals = Args(ins.Groups[3].Value);
            if (cols.Length == vals.Count) m = ins.Groups[1].Value + string.Join(", ", vals.Select((v, j) => E(cols[j], v))) + ")";
        }
        return m;
    }

    static string Top(string m)
    {
        for (Match t; (t = TopRx.Match(m)).Success;)
        {
            string n = t.Groups[2].Success ? t.Groups[2].Value : t.Groups[3].Value;
            int depth = 0, end = m.Length;
            for (int j = t.Index + t.Length; j < m.Length; j++)
                if (m[j] == '(') depth++;
                else if (m[j] == ')' && --depth < 0) { end = j; break; }
            m = m.Substring(0, t.Index) + "SELECT" + t.Groups[1].Value + " " + m.Substring(t.Index + t.Length, end - t.Index - t.Length).TrimEnd()
                + " LIMIT " + n + " " + m.Substring(end);
        }
        return m;
    }

    static int Close(string s, int open)
    {
        for (int d = 0, j = open; j < s.Length; j++)
            if (s[j] == '(') d++;
            else if (s[j] == ')' && --d == 0) return j;
        throw new Exception("unbalanced parentheses");
    }

    static List<string> Args(string s)
    {
        var r = new List<string>(); int d = 0, st = 0;
        for (int j = 0; j < s.Length; j++)
            if (s[j] == '(') d++;
            else if (s[j] == ')') d--;
            else if (s[j] == ',' && d == 0) { r.Add(s.Substring(st, j - st)); st = j + 1; }
        r.Add(s.Substring(st));
        return r.Select(a => a.Trim()).ToList();
    }

    string Calls(string s)
    {
        var sb = new StringBuilder(); int i = 0;
        for (Match mt; (mt = FnRx.Match(s, i)).Success;)
        {
            int open = mt.Index + mt.Length - 1, close = Close(s, open);
            var args = Args(s.Substring(open + 1, close - open - 1)).Select(Calls).ToList();
            sb.Append(s, i, mt.Index - i).Append(Fn(mt.Groups[1].Value.ToLowerInvariant(), args));
            i = close + 1;
        }
        return sb.Append(s.Substring(i)).ToString();
    }

    string Fn(string f, List<string> a)
    {
        string Ts(string x) => $"CAST({x} AS timestamp)";
        switch (f)
        {
            // LOCALTIMESTAMP stays fixed for a whole PostgreSQL transaction, whereas GETDATE gives
            // the time of each statement on SQL Server.
            case "getdate": return "LOCALTIMESTAMP";
            case "count": return $"CAST(count({string.Join(", ", a)}) AS int)";
            // lastval() gives the last sequence value taken anywhere in the session, including by
            // triggers, whereas SCOPE_IDENTITY keeps to the current scope.
            case "scope_identity": return "lastval()";
            case "isnull":
                {
                    string b = Num(Cat(a[0])) && IsLit(a[1]) && Lit(a[1]).Trim() == "" ? "0" : E(a[0], a[1]);
                    if (Cat(a[0]) == 't' && Num(Cat(b))) b = $"CAST({b} AS varchar)";
                    return $"coalesce({a[0]}, {b})";
                }
            case "convert":
                {
                    string t = MapType(a[0]), x = a[1], style = a.Count > 2 ? a[2] : null;
                    bool chr = Regex.IsMatch(t, @"^(varchar|text|char)\b");
                    if (chr && (Cat(x) == 't')) return x; // string to string: the style does not apply
                    // Only the listed CONVERT styles are mapped. Any other style falls through to
                    // a plain CAST in PostgreSQL's own text form, whereas SQL Server formats by
                    // the style number.
                    if (chr && style != null)
                    {
                        var fmt = style switch
                        {
                            "101" => "MM/DD/YYYY", "111" => "YYYY/MM/DD", "103" => "DD/MM/YYYY", "112" => "YYYYMMDD",
                            "23" => "YYYY-MM-DD", "120" or "20" => "YYYY-MM-DD HH24:MI:SS", "121" => "YYYY-MM-DD HH24:MI:SS.MS", _ => null
                        };
                        if (fmt != null && !Num(Cat(x))) return $"to_char({x}, '{fmt}')";
                    }
                    if (Regex.IsMatch(t, @"^(int|bigint|smallint)$") && !IsLit(x)) return $"CAST(trunc(CAST({x} AS numeric)) AS {t})";
                    return $"CAST({x} AS {t})";
                }
            case "cast":
                {
                    var mt = Regex.Match(a[0], @"^(.*)\s+as\s+([\w\s(),]+)$", I);
                    return $"CAST({mt.Groups[1].Value} AS {MapType(mt.Groups[2].Value)})";
                }
            case "len": return $"length(rtrim(CAST({a[0]} AS text)))";
            case "format":
                {
                    var mt = Regex.Match(IsLit(a[1]) ? Lit(a[1]) : "", @"^[Nn](\d*)$");
                    // Only N and Nk patterns are handled. Any other FORMAT pattern, and any
                    // culture argument, gives a plain text cast, whereas SQL Server applies the
                    // .NET format string.
                    if (!mt.Success) return $"CAST({a[0]} AS text)";
                    int k = mt.Groups[1].Value == "" ? 2 : int.Parse(mt.Groups[1].Value);
                    return $"to_char({a[0]}, 'FM999,999,999,999,990{(k > 0 ? "." + new string('0', k) : "")}')";
                }
            case "dateadd": return $"({Ts(a[2])} + ({a[1]}) * INTERVAL '1 {Unit(a[0])}')";
            case "datediff":
                {
                    string u = Unit(a[0]);
                    if (u == "day") return $"(CAST({a[2]} AS date) - CAST({a[1]} AS date))";
                    string Y(string x) => $"date_part('year', {Ts(x)})";
                    string M(string x) => $"date_part('month', {Ts(x)})";
                    if (u == "year") return $"CAST({Y(a[2])} - {Y(a[1])} AS int)";
                    if (u == "month") return $"CAST(({Y(a[2])} - {Y(a[1])}) * 12 + {M(a[2])} - {M(a[1])} AS int)";
                    // Weeks are counted as 604800-second blocks from the Unix epoch, so boundaries
                    // fall on Thursdays, whereas SQL Server's DATEDIFF counts the Sundays crossed.
                    int sec = u == "hour" ? 3600 : u == "minute" ? 60 : u == "week" ? 604800 : 1;
                    return $"CAST(floor(extract(epoch from {Ts(a[2])}) / {sec}) - floor(extract(epoch from {Ts(a[1])}) / {sec}) AS int)";
                }
            default: return $"CAST(date_part('{f}', {Ts(a[0])}) AS int)"; // year, month, day
        }
    }

    /// <summary>
    /// Dateparts not listed here, such as quarter or millisecond, fall back to seconds, whereas SQL
    /// Server supports them.
    /// </summary>
    static string Unit(string p) => p.Trim().ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year", "month" or "mm" or "m" => "month", "day" or "dd" or "d" or "dy" or "y" => "day",
        "week" or "wk" or "ww" => "week", "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute", _ => "second"
    };

    static string MapType(string t)
    {
        var m = Regex.Match(t.Trim().ToLowerInvariant(), @"^(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?$");
        string b = m.Groups[1].Value, n = m.Groups[2].Value;
        return b switch
        {
            "nvarchar" or "varchar" or "sysname" => n == "" || n == "max" ? "varchar" : $"varchar({n})",
            "nchar" or "char" => n == "" ? "varchar" : $"char({n})",
            "ntext" or "text" => "text",
            "datetime" or "datetime2" or "smalldatetime" => "timestamp",
            "datetimeoffset" => "timestamptz",
            "bit" => "boolean",
            "tinyint" => "smallint",
            "money" or "smallmoney" => "numeric(19,4)",
            "float" => "double precision",
            "uniqueidentifier" => "uuid",
            "varbinary" or "binary" or "image" => "bytea",
            _ => t.Trim()
        };
    }

    // SQL Server reads '' as 1900-01-01 for a datetime and as 0 for an int
    string E(string col, string lit) => !IsLit(lit) || Lit(lit).Trim() != "" ? lit : Cat(col) == 'd' ? "'1900-01-01'" : Cat(col) == 'i' ? "0" : lit;
    static bool Num(char c) => c == 'n' || c == 'i';
    bool IsLit(string x) => Regex.IsMatch(x, @"^§\d+§$");
    string Lit(string x) => lits[int.Parse(x.Trim('§'))];

    // Type category of a simple operand: t(ext), i(nteger), n(umeric), d(ate), b(ool) or '\0' if unknown.
    char Cat(string x)
    {
        x = x.Trim();
        while (x.StartsWith("(") && x.EndsWith(")") && Close(x, 0) == x.Length - 1) x = x.Substring(1, x.Length - 2).Trim();
        if (IsLit(x)) return 't';
        if (Regex.IsMatch(x, @"^-?\d+$")) return 'i';
        if (Regex.IsMatch(x, @"^-?\d+\.\d+$")) return 'n';
        var m = Regex.Match(x, @"^\$(\d+)$");
        if (m.Success) return ps[st.Params[int.Parse(m.Groups[1].Value) - 1]].IsStr ? 't' : '\0';
        m = Regex.Match(x, @"^(?:\w+\.)*(\w+)$");
        if (m.Success) return Names.Types.TryGetValue(m.Groups[1].Value.ToLowerInvariant(), out var c) ? c : '\0';
        m = Regex.Match(x, @"^(\w+)\s*\(");
        if (m.Success && StrFns.Contains(m.Groups[1].Value)) return 't';
        if (Regex.IsMatch(x, @"^CAST\(.*\sAS (varchar|text|char)[^)]*\)$", I)) return 't';
        return '\0';
    }

    // '+' with a string operand -> '||'
    string Concat(string m)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < m.Length; i++)
        {
            if (m[i] != '+') { sb.Append(m[i]); continue; }
            char l = Cat(Operand(m, i, -1)), r = Cat(Operand(m, i, 1));
            sb.Append((l == 't' || r == 't') && !Num(l) && !Num(r) ? "||" : "+"); // '2' + 1 is 3 on SQL Server
        }
        return sb.ToString();
    }

    static string Operand(string m, int i, int dir)
    {
        int j = i + dir;
        while (j >= 0 && j < m.Length && char.IsWhiteSpace(m[j])) j += dir;
        if (j < 0 || j >= m.Length) return "";
        bool W(char c) => char.IsLetterOrDigit(c) || c is '_' or '.' or '$' or '§';
        if (dir < 0)
        {
            int e = j;
            if (m[j] == ')')
            {
                for (int d = 0; j >= 0; j--) { if (m[j] == ')') d++; else if (m[j] == '(' && --d == 0) break; }
                j--; while (j >= 0 && char.IsWhiteSpace(m[j])) j--;
            }
            while (j >= 0 && W(m[j])) j--;
            return m.Substring(j + 1, e - j);
        }
        int s = j;
        while (j < m.Length && W(m[j])) j++;
        int k = j; while (k < m.Length && char.IsWhiteSpace(m[k])) k++;
        if (k < m.Length && m[k] == '(') { try { j = Close(m, k) + 1; } catch { } }
        return m.Substring(s, j - s);
    }
}

static class Names
{
    static readonly Dictionary<string, string> spell = new Dictionary<string, string>();
    public static Dictionary<string, char> Types = new Dictionary<string, char>();
    static readonly HashSet<string> Derived = new HashSet<string> { "coalesce", "to_char", "lastval", "localtimestamp", "length", "date_part", "trunc", "case", "int4", "int8", "numeric", "varchar", "text", "timestamp", "bool" };

    // The spelling of each identifier as db/schema.sql writes it (PostgreSQL folds them).
    public static void LoadSchema(string path)
    {
        if (path == null || !File.Exists(path)) { Console.Error.WriteLine("no schema file: " + path); return; }
        var t = Regex.Replace(File.ReadAllText(path), @"--[^\n]*|/\*.*?\*/|'(?:[^']|'')*'|\$\$.*?\$\$", " ", RegexOptions.Singleline);
        foreach (Match w in Regex.Matches(t, @"(?<![\w""$])[A-Za-z_]\w*"))
            spell.TryAdd(w.Value.ToLowerInvariant(), w.Value);
    }

    public static void LoadTypes(NpgsqlConnection pg)
    {
        lock (spell)
        {
            if (Types.Count > 0) return;
            var d = new Dictionary<string, char>();
            using var c = new NpgsqlCommand("SELECT lower(column_name), data_type FROM information_schema.columns WHERE table_schema NOT IN ('pg_catalog','information_schema')", pg);
            using var r = c.ExecuteReader();
            while (r.Read())
            {
                var t = r.GetString(1);
                char k = t.Contains("char") || t == "text" ? 't' : t.Contains("time") || t == "date" ? 'd' : t == "boolean" ? 'b'
                    : t.Contains("int") ? 'i' : Regex.IsMatch(t, "numeric|real|double") ? 'n' : '?';
                d[r.GetString(0)] = d.TryGetValue(r.GetString(0), out var o) && o != k ? '?' : k;
            }
            Types = d;
        }
    }

    // Column name as SQL Server would give it: the statement's own spelling (an alias first),
    // else db/schema.sql's; an unnamed expression gives "".
    public static string Spell(string pg, string stmt)
    {
        if (pg == "?column?") return "";
        if (!Regex.IsMatch(pg, @"^\w+$")) return pg;
        var n = Regex.Escape(pg);
        var a = Regex.Match(stmt, @"\bas\s+(" + n + @")(?!\w)", RegexOptions.IgnoreCase); // alias
        if (!a.Success) a = Regex.Match(stmt, @"(?<=[\w)§¤]\s+)(" + n + @")(?=\s*(,|\bfrom\b|$))", RegexOptions.IgnoreCase); // alias without AS
        if (a.Success) return a.Groups[1].Value;
        var ms = Regex.Matches(stmt, @"(?<![\w$@§¤])" + Regex.Escape(pg) + @"(?!\w)", RegexOptions.IgnoreCase);
        if (ms.Count > 0)
            return ms.All(x => Regex.IsMatch(stmt.Substring(x.Index + x.Length), @"^\s*\(")) ? "" : ms[0].Value;
        if (Derived.Contains(pg)) return "";
        return spell.TryGetValue(pg, out var s) ? s : pg;
    }
}

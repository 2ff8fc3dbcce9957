// Stands in for Microsoft SQL Server: rewrites the T-SQL forms the web application sends into MariaDB SQL
// (MariaDB runs in sql_mode MSSQL, so N'..' literals, [brackets] and @@IDENTITY pass unchanged).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class TSql
    {
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        const string Lit = @"\x01\d+\x02";                       // a string literal, taken out while rewriting
        const string LikeEscape = "\u0001";                         // T-SQL LIKE has no escape character

        /// <summary>Splits a batch into statements and rewrites each into MariaDB SQL.</summary>
        public static List<string> Rewrite(string batch)
        {
            var literals = new List<string>();
            string code = TakeLiterals(batch, literals);
            var result = new List<string>();
            foreach (var part in code.Split(';'))
            {
                if (part.Trim().Length == 0) continue;
                string s = RewriteStatement(part.Trim());
                result.Add(Regex.Replace(s, @"\x01(\d+)\x02", m => literals[int.Parse(m.Groups[1].Value)]));
            }
            return result;
        }

        /// <summary>Replaces string literals by markers and drops comments.</summary>
        static string TakeLiterals(string sql, List<string> literals)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; sb.Append('\n'); continue; }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? sql.Length : e + 1; sb.Append(' '); continue; }
                if (c != '\'') { sb.Append(c); continue; }
                int start = i;
                bool unicode = sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n') && (sb.Length == 1 || !IsWord(sb[sb.Length - 2]));
                if (unicode) sb.Length--;
                for (i++; i < sql.Length; i++)
                    if (sql[i] == '\'') { if (i + 1 < sql.Length && sql[i + 1] == '\'') i++; else break; }
                literals.Add((unicode ? "N" : "") + sql.Substring(start, System.Math.Min(i, sql.Length - 1) - start + 1));
                sb.Append('\x01').Append(literals.Count - 1).Append('\x02');
            }
            return sb.ToString();
        }

        static bool IsWord(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';

        static string RewriteStatement(string s)
        {
            // IF NOT EXISTS (q) INSERT INTO t (c) VALUES (v)  ->  INSERT INTO t (c) SELECT v FROM DUAL WHERE NOT EXISTS (q)
            var ifm = Regex.Match(s, @"^if\s+not\s+exists\s*\(", Opt);
            if (ifm.Success)
            {
                int close = Close(s, ifm.Length - 1);
                string query = s.Substring(ifm.Length, close - ifm.Length);
                var ins = Regex.Match(s.Substring(close + 1), @"^\s*insert\s+into\s+([^\s(]+)\s*(\([^)]*\))\s*values\s*\((.*)\)\s*$", Opt);
                if (ins.Success)
                    s = "INSERT INTO " + ins.Groups[1].Value + " " + ins.Groups[2].Value + " SELECT " + ins.Groups[3].Value +
                        " FROM DUAL WHERE NOT EXISTS (" + query + ")";
            }
            s = Regex.Replace(s, @"\bisnull\s*\(", "IFNULL(", Opt);
            s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "NOW()", Opt);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*datetime\s*,\s*(" + Lit + @"|[^,()]+?)\s*(,\s*\d+\s*)?\)", "CAST($1 AS DATETIME)", Opt);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*n?varchar\s*(\(\s*\d+\s*\))?\s*,\s*([^,()]+?)\s*,\s*(120|20)\s*\)", "DATE_FORMAT($2, '%Y-%m-%d %H:%i:%s')", Opt);
            s = Regex.Replace(s, @"(?<![\w\[""@])Condition\b(?![\]""])", "[Condition]", Opt);
            s = Regex.Replace(s, @"\blike\s+(N?" + Lit + @"|@\w+|[\w.\[\]]+)", "LIKE $1 ESCAPE '" + LikeEscape + "'", Opt);
            s = MoveTop(s);
            s = AliasAssignments(s);
            return s;
        }

        /// <summary>Position of the parenthesis that closes the one at <paramref name="open"/>.</summary>
        static int Close(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            return s.Length;
        }

        /// <summary>End of the query block starting at <paramref name="from"/>: the ')' closing its parenthesis, or the end.</summary>
        static int BlockEnd(string s, int from)
        {
            int depth = 0;
            for (int i = from; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && depth-- == 0) return i;
            }
            return s.Length;
        }

        /// <summary>SELECT TOP n ... -> SELECT ... LIMIT n at the end of the same query block.</summary>
        static string MoveTop(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bselect\s+(distinct\s+)?top\s*(\(\s*(\d+)\s*\)|(\d+))\s*", Opt)).Success)
            {
                string n = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
                int end = BlockEnd(s, m.Index + m.Length);
                s = s.Substring(0, end).TrimEnd() + " LIMIT " + n + s.Substring(end);
                s = s.Substring(0, m.Index) + "SELECT " + m.Groups[1].Value + s.Substring(m.Index + m.Length);
            }
            return s;
        }

        /// <summary>The alias (or name) of the first table after FROM, for a "*" that is not first in a SELECT list.</summary>
        static string FirstTable(string rest)
        {
            var m = Regex.Match(rest, @"^from\s+([\w\[\]"".]+)(?:\s+(?:as\s+)?(?!(?:where|inner|left|right|join|cross|full|order|group|union|having)\b)(\w+))?", Opt);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value) : null;
        }

        /// <summary>In a SELECT list, T-SQL's "alias = expr" becomes "expr AS alias", and a "*" after other items is
        /// qualified with its table (MariaDB takes a bare "*" only first).</summary>
        static string AliasAssignments(string s)
        {
            var selects = Regex.Matches(s, @"\bselect\b", Opt);
            for (int k = selects.Count - 1; k >= 0; k--)
            {
                int start = selects[k].Index + selects[k].Length, depth = 0, end = s.Length;
                var items = new List<int> { start };
                for (int i = start; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c == '(') depth++;
                    else if (c == ')') { if (depth-- == 0) { end = i; break; } }
                    else if (depth == 0 && c == ',') items.Add(i + 1);
                    else if (depth == 0 && (c == 'f' || c == 'F') && !IsWord(s[i - 1]) && Regex.IsMatch(s.Substring(i), @"^from\b", Opt)) { end = i; break; }
                }
                var sb = new StringBuilder();
                string from = null;
                for (int j = 0; j < items.Count; j++)
                {
                    int a = items[j], b = j + 1 < items.Count ? items[j + 1] - 1 : end;
                    string item = s.Substring(a, b - a);
                    var m = Regex.Match(item, @"^(\s*)(\[[^\]]+\]|[A-Za-z_]\w*)\s*=(?!=)\s*(.*?)(\s*)$", Opt);
                    if (m.Success) item = m.Groups[1].Value + m.Groups[3].Value + " AS " + m.Groups[2].Value + m.Groups[4].Value;
                    else if (j > 0 && item.Trim() == "*" && (from ??= FirstTable(s.Substring(end))) != null) item = item.Replace("*", from + ".*");
                    sb.Append(item);
                    if (j + 1 < items.Count) sb.Append(',');
                }
                s = s.Substring(0, start) + sb + s.Substring(end);
            }
            return s;
        }
    }
}

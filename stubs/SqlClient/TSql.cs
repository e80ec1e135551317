// Stand-in for SQL Server's dialect: rewrites the T-SQL that the program sends into PostgreSQL,
// rule by rule, outside string literals.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    internal static class TSql
    {
        private static readonly Regex CreateIfMissing = new Regex(
            @"^\s*IF\s+NOT\s+EXISTS\s*\(\s*SELECT\s*\*\s*FROM\s+sys\.objects\b.*?\(\s*N?'U'\s*\)\s*\)\s*BEGIN\s+CREATE\s+TABLE\b(.*)\bEND\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Tokens = new Regex(
            @"(?<str>N?'(?:[^']|'')*')|\[(?<br>[^\]]*)\]|(?<q>""[^""]*"")|(?<w>[A-Za-z_@#][\w@#$]*)|(?<n>\d+(?:\.\d+)?)|(?<sp>\s+)|(?<o>.)",
            RegexOptions.Singleline);

        internal static bool ChangesSchema(string sql) => Regex.IsMatch(sql, @"\b(CREATE|ALTER|DROP)\s+TABLE\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites one T-SQL batch. <paramref name="names"/> maps the lower-case table and column
        /// names of the database to the case they were created with; such names are quoted.
        /// </summary>
        internal static string ToPostgres(string sql, string database, IDictionary<string, string> names)
        {
            sql = CreateIfMissing.Replace(sql, "CREATE TABLE IF NOT EXISTS $1");
            var toks = Tokens.Matches(sql).Cast<Match>().ToList();
            var output = new List<string>();
            bool alter = Regex.IsMatch(sql, @"^\s*ALTER\s+TABLE\b", RegexOptions.IgnoreCase);
            string limit = null;
            bool newColumn = false;
            // The index of the next token that is not white space, or toks.Count.
            Func<int, int> next = j => { do j++; while (j < toks.Count && toks[j].Groups["sp"].Success); return j; };
            Func<int, string> value = j => j < toks.Count ? toks[j].Value : null;
            for (int i = 0; i < toks.Count; i++)
            {
                Match t = toks[i];
                if (t.Groups["str"].Success) { output.Add(t.Value.TrimStart('N', 'n')); continue; }
                if (!t.Groups["w"].Success && !t.Groups["br"].Success) { output.Add(t.Value); continue; }
                string word = t.Groups["w"].Success ? t.Value : t.Groups["br"].Value, lower = word.ToLowerInvariant();
                int after = next(i);
                if ((lower == "dbo" || lower == (database ?? "").ToLowerInvariant()) && value(after) == ".")
                {
                    i = after;
                    continue;
                }
                // A column that ALTER TABLE adds keeps the case it is written in.
                bool addedColumn = newColumn;
                newColumn = false;
                string put;
                switch (lower)
                {
                    case "nvarchar":
                        int size = next(after), close = next(size);
                        // nvarchar(MAX) becomes text, and any other nvarchar becomes varchar with
                        // its size left to follow, so a bare nvarchar has no length limit, unlike
                        // SQL Server, where a bare nvarchar column holds one character.
                        if (value(after) == "(" && value(size)?.ToUpperInvariant() == "MAX" && value(close) == ")")
                        {
                            put = "text";
                            i = close;
                        }
                        else put = "varchar";
                        break;
                    case "ntext": put = "text"; break;
                    case "datetime": put = "timestamp"; break;
                    case "bit": put = "boolean"; break;
                    case "getdate": put = "now"; break;
                    case "add" when alter: put = "ADD COLUMN IF NOT EXISTS"; newColumn = true; break;
                    // Only TOP followed directly by a number becomes LIMIT, appended once at the
                    // end of the whole batch; TOP (n), which SQL Server also takes, passes through
                    // unchanged.
                    case "top" when Regex.IsMatch(value(after) ?? "", @"^\d+$"):
                        limit = value(after);
                        i = after;
                        continue;
                    case "bigint": case "int": case "varchar": case "text": put = lower; break;
                    default:
                        put = addedColumn ? "\"" + word + "\"" : names.TryGetValue(lower, out string known) ? "\"" + known + "\""
                            : t.Groups["br"].Success ? "\"" + word + "\"" : word;
                        break;
                }
                // Bracketed names may stand side by side ("[A][nvarchar]"), so they get a space.
                if (output.Count > 0 && Regex.IsMatch(output[output.Count - 1], @"[\w""]$")) output.Add(" ");
                output.Add(put);
            }
            string text = IfNotExists(output) ?? string.Concat(output);
            return limit == null ? text : text.TrimEnd().TrimEnd(';') + " LIMIT " + limit;
        }

        /// <summary>IF NOT EXISTS(select) A [ELSE B] as one PL/pgSQL block, or null.</summary>
        private static string IfNotExists(List<string> output)
        {
            var words = output.Select((s, i) => (s, i)).Where(p => !string.IsNullOrWhiteSpace(p.s)).ToList();
            if (words.Count < 4 || words[0].s.ToUpperInvariant() != "IF" || words[1].s.ToUpperInvariant() != "NOT"
                || words[2].s.ToUpperInvariant() != "EXISTS" || words[3].s != "(") return null;
            int depth = 0, close = -1, elseAt = -1;
            foreach (var (s, i) in words.Skip(3))
            {
                if (s == "(") depth++;
                else if (s == ")" && --depth == 0 && close < 0) close = i;
                else if (depth == 0 && close >= 0 && s.ToUpperInvariant() == "ELSE") { elseAt = i; break; }
            }
            if (close < 0) return null;
            Func<int, int, string> part = (from, to) => string.Concat(output.Skip(from).Take(to - from)).Trim().TrimEnd(';');
            int end = elseAt < 0 ? output.Count : elseAt;
            var block = new StringBuilder("DO $$ BEGIN IF NOT EXISTS")
                .Append(part(words[3].i, close + 1)).Append(" THEN ").Append(part(close + 1, end)).Append("; ");
            if (elseAt >= 0) block.Append("ELSE ").Append(part(elseAt + 1, output.Count)).Append("; ");
            return block.Append("END IF; END $$").ToString();
        }
    }
}

// Stand-in for the Caché SQL engine's dialect: rewrites the Caché SQL that Brinotec sends into PostgreSQL SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace InterSystems.Data.CacheClient
{
    /// <summary>
    /// Rewrites the Caché SQL forms PostgreSQL does not accept: positional "?" markers, "call proc(...)",
    /// "TOP n", scalar subqueries that return several rows, derived tables without an alias, XMLELEMENT
    /// without NAME and the %Dictionary schema.
    /// Everything else passes through unchanged; string literals, quoted names and comments are never touched.
    /// </summary>
    internal static class CacheSql
    {
        private enum Kind { Space, Word, Literal, Quoted, Comment, Symbol }

        private sealed class Token
        {
            public Kind Kind;
            public string Text;
            public string Lower => Text.ToLowerInvariant();
            public bool Is(string word) => Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        // Words that may follow a derived table and are not its alias.
        private static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "where", "group", "order", "having", "union", "intersect", "except", "join", "inner", "left", "right",
            "full", "cross", "natural", "on", "limit", "offset", "fetch", "for", "window"
        };

        // Words after which "(select" is a set, not a single value.
        private static readonly HashSet<string> NotScalar = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "in", "exists", "any", "some", "all", "union", "intersect", "except", "as"
        };

        // Keywords that start a clause; a "(select" met while the clause is from or join is a derived table.
        private static readonly HashSet<string> Clauses = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "from", "join", "on", "where", "group", "having", "order", "union", "intersect", "except",
            "limit", "set", "values", "into"
        };

        /// <summary>
        /// Translates one Caché statement. With <paramref name="positional"/> each "?" becomes @p0, @p1, ... in
        /// order.
        /// </summary>
        internal static string Translate(string sql, bool positional)
        {
            var markers = 0;
            if (string.IsNullOrEmpty(sql)) return sql;

            var tokens = Tokenize(sql);
            if (positional)
            {
                foreach (var token in tokens)
                {
                    if (token.Kind == Kind.Symbol && token.Text == "?")
                    {
                        token.Text = "@p" + markers.ToString(CultureInfo.InvariantCulture);
                        markers++;
                    }
                }
            }

            RewriteDictionary(tokens);
            RewriteCall(tokens);
            RewriteXmlElement(tokens);
            var subqueries = ClassifySubqueries(tokens);
            RewriteLimits(tokens, subqueries);
            AliasDerivedTables(tokens, subqueries);

            var text = new StringBuilder(sql.Length + 16);
            foreach (var token in tokens) text.Append(token.Text);
            return text.ToString();
        }

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            var i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                var start = i;
                Kind kind;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    kind = Kind.Space;
                }
                else if (c == '\'' || c == '"')
                {
                    // '' and "" inside escape the quote.
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == c)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == c) { i += 2; continue; }
                            i++;
                            break;
                        }
                        i++;
                    }
                    kind = c == '\'' ? Kind.Literal : Kind.Quoted;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    kind = Kind.Comment;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    kind = Kind.Comment;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '%' || c == '$' || c == '#')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '%' || sql[i] == '$' || sql[i] == '#')) i++;
                    kind = Kind.Word;
                }
                else
                {
                    i++;
                    kind = Kind.Symbol;
                }

                tokens.Add(new Token { Kind = kind, Text = sql.Substring(start, i - start) });
            }

            return tokens;
        }

        private static int NextSignificant(List<Token> tokens, int index)
        {
            for (var i = index + 1; i < tokens.Count; i++)
            {
                if (tokens[i].Kind != Kind.Space && tokens[i].Kind != Kind.Comment) return i;
            }

            return -1;
        }

        private static bool IsSymbol(List<Token> tokens, int index, string symbol)
        {
            return index >= 0 && tokens[index].Kind == Kind.Symbol && tokens[index].Text == symbol;
        }

        /// <summary>Index of the ")" that closes the "(" at <paramref name="open"/>, or -1.</summary>
        private static int MatchingParen(List<Token> tokens, int open)
        {
            var depth = 0;
            for (var i = open; i < tokens.Count; i++)
            {
                if (IsSymbol(tokens, i, "(")) depth++;
                else if (IsSymbol(tokens, i, ")") && --depth == 0) return i;
            }

            return -1;
        }

        /// <summary>The Caché class dictionary, %Dictionary.X, is the dictionary schema of the stand-in database.</summary>
        private static void RewriteDictionary(List<Token> tokens)
        {
            foreach (var token in tokens)
            {
                if (token.Is("%Dictionary")) token.Text = "dictionary";
            }
        }

        /// <summary>"call schema.proc(args)" runs the routine and returns its rows: "select * from schema.proc(args)".</summary>
        private static void RewriteCall(List<Token> tokens)
        {
            var first = NextSignificant(tokens, -1);
            if (first < 0 || !tokens[first].Is("call")) return;

            tokens[first].Text = "select * from";
            var last = NextSignificant(tokens, first);
            if (last < 0) return;
            var next = NextSignificant(tokens, last);
            while (next >= 0 && IsSymbol(tokens, next, ".") && NextSignificant(tokens, next) >= 0)
            {
                last = NextSignificant(tokens, next);
                next = NextSignificant(tokens, last);
            }

            if (!IsSymbol(tokens, next, "(")) tokens[last].Text += "()";
        }

        /// <summary>Caché's XMLELEMENT("TAG", x) names the element without the NAME keyword PostgreSQL needs.</summary>
        private static void RewriteXmlElement(List<Token> tokens)
        {
            for (var i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].Is("xmlelement")) continue;
                var open = NextSignificant(tokens, i);
                if (!IsSymbol(tokens, open, "(")) continue;
                var name = NextSignificant(tokens, open);
                if (name >= 0 && (tokens[name].Kind == Kind.Quoted || (tokens[name].Kind == Kind.Word && !tokens[name].Is("name"))))
                {
                    tokens[name].Text = "NAME " + tokens[name].Text;
                }
            }
        }

        /// <summary>
        /// Sorts each "(select": a derived table when met in a FROM or JOIN, a scalar subquery when used as a
        /// value (not after IN, EXISTS, ANY, SOME, ALL or a set operator), otherwise neither.
        /// </summary>
        private static Dictionary<Token, string> ClassifySubqueries(List<Token> tokens)
        {
            var kinds = new Dictionary<Token, string>();
            var clauses = new Stack<string>();
            var clause = string.Empty;
            Token previous = null;
            for (var i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (token.Kind == Kind.Word && Clauses.Contains(token.Text))
                {
                    clause = token.Lower;
                }
                else if (IsSymbol(tokens, i, "("))
                {
                    var inner = NextSignificant(tokens, i);
                    if (inner >= 0 && tokens[inner].Is("select"))
                    {
                        if (clause == "from" || clause == "join") kinds[token] = "derived";
                        else if (clause != "into" && (previous == null || previous.Kind != Kind.Word || !NotScalar.Contains(previous.Text))) kinds[token] = "scalar";
                    }

                    clauses.Push(clause);
                    clause = string.Empty;
                }
                else if (IsSymbol(tokens, i, ")") && clauses.Count > 0)
                {
                    clause = clauses.Pop();
                }

                if (token.Kind != Kind.Space && token.Kind != Kind.Comment) previous = token;
            }

            return kinds;
        }

        /// <summary>
        /// "select [distinct] top n ..." and "top (n)" become "limit n" at the end of that select, which is the ")"
        /// closing the enclosing parenthesis or the end of the statement. A scalar subquery gets "limit 1": Caché
        /// takes its first row where PostgreSQL refuses a subquery that returns more than one.
        /// </summary>
        private static void RewriteLimits(List<Token> tokens, Dictionary<Token, string> kinds)
        {
            for (var i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].Is("select")) continue;
                string limit = null;
                var top = NextSignificant(tokens, i);
                if (top >= 0 && (tokens[top].Is("distinct") || tokens[top].Is("all"))) top = NextSignificant(tokens, top);
                if (top >= 0 && tokens[top].Is("top"))
                {
                    var count = NextSignificant(tokens, top);
                    var close = count;
                    if (IsSymbol(tokens, count, "("))
                    {
                        count = NextSignificant(tokens, count);
                        close = NextSignificant(tokens, count);
                    }

                    if (close >= 0 && (close == count || IsSymbol(tokens, close, ")")) && tokens[count].Kind == Kind.Word && IsNumber(tokens[count].Text))
                    {
                        limit = tokens[count].Text;
                        for (var k = top; k <= close; k++) tokens[k].Text = string.Empty;
                        // Keep a separator where the marker stood, e.g. "TOP(1)vh.X".
                        tokens[top].Text = " ";
                    }
                }

                var depth = 0;
                var end = i + 1;
                var limited = false;
                for (; end < tokens.Count; end++)
                {
                    if (IsSymbol(tokens, end, "(")) depth++;
                    else if (IsSymbol(tokens, end, ")") && depth-- == 0) break;
                    else if (IsSymbol(tokens, end, ";") && depth == 0) break;
                    else if (depth == 0 && (tokens[end].Is("limit") || tokens[end].Text.StartsWith(" limit ", StringComparison.Ordinal))) limited = true;
                }

                if (limit == null)
                {
                    var open = i - 1;
                    while (open >= 0 && (tokens[open].Kind == Kind.Space || tokens[open].Kind == Kind.Comment)) open--;
                    string kind;
                    if (limited || open < 0 || !kinds.TryGetValue(tokens[open], out kind) || kind != "scalar") continue;
                    limit = "1";
                }

                // Right after the select's last word, so a trailing "--" comment does not swallow it.
                while (end - 1 > i && (tokens[end - 1].Kind == Kind.Space || tokens[end - 1].Kind == Kind.Comment)) end--;
                tokens.Insert(end, new Token { Kind = Kind.Symbol, Text = " limit " + limit });
            }
        }

        private static bool IsNumber(string text)
        {
            foreach (var c in text)
            {
                if (c < '0' || c > '9') return false;
            }

            return true;
        }

        /// <summary>
        /// Caché accepts a derived table in FROM without an alias; PostgreSQL needs one, so each such table gets
        /// its own name (cache_dt1, cache_dt2, ...).
        /// </summary>
        private static void AliasDerivedTables(List<Token> tokens, Dictionary<Token, string> kinds)
        {
            var aliases = 0;
            for (var i = 0; i < tokens.Count; i++)
            {
                string kind;
                if (!kinds.TryGetValue(tokens[i], out kind) || kind != "derived") continue;
                var close = MatchingParen(tokens, i);
                var after = close < 0 ? -1 : NextSignificant(tokens, close);
                var hasAlias = after >= 0 && (tokens[after].Kind == Kind.Quoted ||
                                              (tokens[after].Kind == Kind.Word && !NotAlias.Contains(tokens[after].Text)));
                if (close >= 0 && !hasAlias)
                {
                    tokens.Insert(close + 1, new Token { Kind = Kind.Symbol, Text = " cache_dt" + (++aliases).ToString(CultureInfo.InvariantCulture) });
                }
            }
        }
    }
}

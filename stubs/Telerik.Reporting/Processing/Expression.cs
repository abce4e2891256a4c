// Stand-in for Telerik Reporting's expression engine: the expression forms Brinotec's reports use
// ("=Fields.X", "=Parameters.X.Value", 'text' + ..., Count(1) = 0, Now(), ToUpper(..), AllValues(..) and calls of
// public static methods by full type name).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Telerik.Reporting.Processing
{
    /// <summary>What an expression sees: the report's parameter values, the current row and the rows in scope.</summary>
    internal class ExpressionScope
    {
        public ExpressionScope(Report report, IDictionary<string, object> parameters, int depth)
        {
            Report = report;
            Parameters = parameters;
            Depth = depth;
            Rows = new List<DataRecord>();
        }

        public Report Report { get; private set; }

        public IDictionary<string, object> Parameters { get; private set; }

        public int Depth { get; private set; }

        /// <summary>The current row; null outside the detail, group and table rows.</summary>
        public DataRecord Row { get; private set; }

        /// <summary>The rows aggregates such as Count run over.</summary>
        public IList<DataRecord> Rows { get; private set; }

        public ExpressionScope For(DataRecord row, IList<DataRecord> rows)
        {
            var scope = (ExpressionScope)MemberwiseClone();
            scope.Row = row;
            scope.Rows = rows;
            return scope;
        }
    }

    internal class Expression
    {
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();
        private readonly string text;
        private int position;

        private Expression(string text)
        {
            this.text = text;
        }

        public static bool IsExpression(object value)
        {
            var text = value as string;
            return text != null && text.TrimStart().StartsWith("=");
        }

        /// <summary>Whether the expression needs the page number or count, which only the page layout knows.</summary>
        public static bool UsesPage(string value)
        {
            return IsExpression(value) && (value.Contains("PageNumber") || value.Contains("PageCount"));
        }

        /// <summary>The value of an expression ("=..."); any other value is returned as it is.</summary>
        public static object Evaluate(object value, ExpressionScope scope)
        {
            if (!IsExpression(value))
            {
                return value;
            }
            var text = ((string)value).TrimStart();
            var parser = new Expression(text.Substring(1));
            var compiled = parser.ParseComparison();
            parser.SkipSpaces();
            if (parser.position < parser.text.Length)
            {
                throw parser.Error();
            }
            return compiled(scope);
        }

        private Exception Error()
        {
            return new FormatException("Cannot read expression '=" + text + "' at position " + position + ".");
        }

        private void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private bool Take(string token)
        {
            SkipSpaces();
            if (string.CompareOrdinal(text, position, token, 0, token.Length) != 0)
            {
                return false;
            }
            position += token.Length;
            return true;
        }

        /// <summary>
        /// Only comparison with = and &lt;&gt; and the operators + and - are read here. Telerik
        /// Reporting's expressions also have operators such as *, /, &lt;, &gt; and And/Or, which
        /// this stub rejects with a FormatException.
        /// </summary>
        private Func<ExpressionScope, object> ParseComparison()
        {
            var left = ParseSum();
            if (Take("<>"))
            {
                var right = ParseSum();
                return s => !AreEqual(left(s), right(s));
            }
            if (Take("="))
            {
                var right = ParseSum();
                return s => AreEqual(left(s), right(s));
            }
            return left;
        }

        private Func<ExpressionScope, object> ParseSum()
        {
            var result = ParsePrimary();
            while (true)
            {
                if (Take("+"))
                {
                    var left = result;
                    var right = ParsePrimary();
                    result = s => Add(left(s), right(s));
                }
                else if (Take("-"))
                {
                    var left = result;
                    var right = ParsePrimary();
                    result = s => Convert.ToDouble(left(s), CultureInfo.InvariantCulture) - Convert.ToDouble(right(s), CultureInfo.InvariantCulture);
                }
                else
                {
                    return result;
                }
            }
        }

        private Func<ExpressionScope, object> ParsePrimary()
        {
            SkipSpaces();
            if (position >= text.Length)
            {
                throw Error();
            }
            var c = text[position];
            if (c == '(')
            {
                position++;
                var inner = ParseComparison();
                if (!Take(")"))
                {
                    throw Error();
                }
                return inner;
            }
            if (c == '\'' || c == '"')
            {
                var literal = ReadString(c);
                return s => literal;
            }
            if (char.IsDigit(c))
            {
                var start = position;
                while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
                {
                    position++;
                }
                var number = text.Substring(start, position - start);
                object value = number.Contains(".")
                                   ? (object)double.Parse(number, CultureInfo.InvariantCulture)
                                   : int.Parse(number, CultureInfo.InvariantCulture);
                return s => value;
            }
            var path = new List<string> { ReadName() };
            while (Take("."))
            {
                path.Add(ReadName());
            }
            if (Take("("))
            {
                var arguments = new List<Func<ExpressionScope, object>>();
                if (!Take(")"))
                {
                    do
                    {
                        arguments.Add(ParseComparison());
                    }
                    while (Take(","));
                    if (!Take(")"))
                    {
                        throw Error();
                    }
                }
                return Call(path, arguments);
            }
            return Name(path);
        }

        private string ReadString(char quote)
        {
            var builder = new System.Text.StringBuilder();
            position++;
            while (position < text.Length)
            {
                var c = text[position++];
                if (c == quote)
                {
                    if (position < text.Length && text[position] == quote)
                    {
                        builder.Append(quote);
                        position++;
                        continue;
                    }
                    return builder.ToString();
                }
                builder.Append(c);
            }
            throw Error();
        }

        private string ReadName()
        {
            SkipSpaces();
            var start = position;
            if (position < text.Length && text[position] == '[')
            {
                var end = text.IndexOf(']', position);
                if (end < 0)
                {
                    throw Error();
                }
                position = end + 1;
                return text.Substring(start + 1, end - start - 1);
            }
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
            {
                position++;
            }
            if (position == start)
            {
                throw Error();
            }
            return text.Substring(start, position - start);
        }

        private static Func<ExpressionScope, object> Name(List<string> path)
        {
            var first = path[0];
            if (path.Count == 2 && first.Equals("Fields", StringComparison.OrdinalIgnoreCase))
            {
                return s => s.Row == null ? null : s.Row[path[1]];
            }
            if (path.Count >= 2 && first.Equals("Parameters", StringComparison.OrdinalIgnoreCase))
            {
                return s =>
                       {
                           object value;
                           return s.Parameters.TryGetValue(path[1], out value) ? value : null;
                       };
            }
            if (path.Count == 1)
            {
                switch (first.ToLowerInvariant())
                {
                    case "true": return s => true;
                    case "false": return s => false;
                    case "null":
                    case "nothing":
                        return s => null;
                }
            }
            throw new FormatException("Unknown name '" + string.Join(".", path) + "' in expression.");
        }

        private static Func<ExpressionScope, object> Call(List<string> path, List<Func<ExpressionScope, object>> arguments)
        {
            if (path.Count == 1)
            {
                // This stub knows only these four functions. Telerik Reporting provides many more
                // built-in functions, such as Sum and IIf, and calling any of those here throws a
                // FormatException.
                switch (path[0].ToLowerInvariant())
                {
                    case "now": return s => DateTime.Now;
                    case "toupper": return s => ValueConverter.ToText(arguments[0](s)).ToUpper();
                    case "count": return s => s.Rows.Count;
                    case "allvalues": return s => s.Rows.Select(row => arguments[0](s.For(row, s.Rows))).ToArray();
                }
                throw new FormatException("Unknown function '" + path[0] + "' in expression.");
            }
            var typeName = string.Join(".", path.Take(path.Count - 1));
            var methodName = path[path.Count - 1];
            return s =>
                   {
                       var type = FindType(typeName);
                       var values = arguments.Select(a => a(s)).ToArray();
                       var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == values.Length);
                       if (method == null)
                       {
                           throw new MissingMethodException(typeName, methodName);
                       }
                       var parameters = method.GetParameters();
                       var args = values.Select((v, i) => ValueConverter.ChangeType(v, parameters[i].ParameterType)).ToArray();
                       try
                       {
                           return method.Invoke(null, args);
                       }
                       catch (TargetInvocationException e)
                       {
                           throw e.InnerException;
                       }
                   };
        }

        private static Type FindType(string name)
        {
            Type type;
            if (!Types.TryGetValue(name, out type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                                .Select(a => a.GetType(name, false))
                                .FirstOrDefault(t => t != null);
                if (type == null)
                {
                    throw new TypeLoadException("Type '" + name + "' is not loaded.");
                }
                Types[name] = type;
            }
            return type;
        }

        private static object Add(object left, object right)
        {
            if (left is string || right is string || left == null || right == null || left is DateTime || right is DateTime)
            {
                return ValueConverter.ToText(left) + ValueConverter.ToText(right);
            }
            return Convert.ToDouble(left, CultureInfo.InvariantCulture) + Convert.ToDouble(right, CultureInfo.InvariantCulture);
        }

        private static bool AreEqual(object left, object right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            if (IsNumber(left) && IsNumber(right))
            {
                return Convert.ToDouble(left, CultureInfo.InvariantCulture) == Convert.ToDouble(right, CultureInfo.InvariantCulture);
            }
            return string.Equals(ValueConverter.ToText(left), ValueConverter.ToText(right), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is double || value is decimal || value is float || value is short;
        }
    }
}

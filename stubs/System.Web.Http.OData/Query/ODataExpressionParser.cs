// Stand-in for Web API OData's $filter/$orderby parser and binder (Microsoft.AspNet.WebApi.OData is not served).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Web.Http.OData.Query
{
    /// <summary>A $filter or $orderby text that cannot be read or does not fit the entity type.</summary>
    internal class ODataParseException : Exception
    {
        public ODataParseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Reads the OData v3 subset the client sends and binds it to a LINQ lambda over the entity
    /// type: <c>eq ne gt ge lt le</c>, <c>and or not</c>, parentheses, <c>startswith(a,b)</c>,
    /// <c>endswith(a,b)</c>, <c>substringof(a,b)</c> (b contains a), property paths <c>A/B</c>, and
    /// string, <c>datetime'…'</c>, <c>guid'…'</c>, number, <c>true</c>/<c>false</c> and <c>null</c>
    /// literals. For in-memory queries member access and string functions are guarded against null,
    /// as LINQ to Objects would otherwise throw where a database compares with NULL.
    /// </summary>
    internal class ODataExpressionParser
    {
        private static readonly MethodInfo StringCompare = typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string) });
        private static readonly Type[] NumericOrder =
        {
            typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal)
        };

        private readonly string text;
        private readonly ParameterExpression it;
        private readonly bool nullPropagation;
        private readonly HashSet<Expression> literals = new HashSet<Expression>();
        private int position;

        private ODataExpressionParser(string text, Type elementType, bool nullPropagation)
        {
            this.text = text ?? string.Empty;
            this.nullPropagation = nullPropagation;
            it = Expression.Parameter(elementType, "it");
        }

        /// <summary>Null guards are needed when the query runs in memory (LINQ to Objects).</summary>
        public static bool NeedsNullPropagation(IQueryable query)
        {
            // Web API OData turns null propagation on for every provider except Entity Framework
            // and LINQ to SQL. This stub turns it on only for EnumerableQuery, so other providers
            // get no null guards.
            return query.Provider is EnumerableQuery;
        }

        public static LambdaExpression ParseFilter(string text, Type elementType, bool nullPropagation)
        {
            var parser = new ODataExpressionParser(text, elementType, nullPropagation);
            var body = parser.ToBoolean(parser.ParseOr());
            parser.ExpectEnd();
            return Expression.Lambda(body, parser.it);
        }

        /// <summary>The sort keys in order, each with true when descending.</summary>
        public static List<Tuple<LambdaExpression, bool>> ParseOrderBy(string text, Type elementType, bool nullPropagation)
        {
            var parser = new ODataExpressionParser(text, elementType, nullPropagation);
            var keys = new List<Tuple<LambdaExpression, bool>>();
            do
            {
                var key = parser.ParseMemberPath(parser.ReadIdentifier());
                var descending = false;
                if (parser.TryKeyword("desc"))
                {
                    descending = true;
                }
                else
                {
                    parser.TryKeyword("asc");
                }

                keys.Add(Tuple.Create(Expression.Lambda(key, parser.it), descending));
            }
            while (parser.TryChar(','));

            parser.ExpectEnd();
            return keys;
        }

        private Expression ParseOr()
        {
            var left = ParseAnd();
            while (TryKeyword("or"))
            {
                left = Expression.OrElse(ToBoolean(left), ToBoolean(ParseAnd()));
            }

            return left;
        }

        private Expression ParseAnd()
        {
            var left = ParseComparison();
            while (TryKeyword("and"))
            {
                left = Expression.AndAlso(ToBoolean(left), ToBoolean(ParseComparison()));
            }

            return left;
        }

        private Expression ParseComparison()
        {
            var left = ParseUnary();
            string op;
            // Web API OData also accepts the arithmetic operators add, sub, mul, div and mod, and
            // any/all. This stub reads none of them, so such a word is left unread and ends in a
            // parse error.
            while ((op = TryComparisonOperator()) != null)
            {
                left = BindComparison(op, left, ParseUnary());
            }

            return left;
        }

        private Expression ParseUnary()
        {
            if (TryKeyword("not"))
            {
                return Expression.Not(ToBoolean(ParseUnary()));
            }

            return ParsePrimary();
        }

        private Expression ParsePrimary()
        {
            SkipWhitespace();
            if (TryChar('('))
            {
                var inner = ParseOr();
                Expect(')');
                return inner;
            }

            if (Peek() == '\'')
            {
                return Literal(ReadQuoted(), typeof(string));
            }

            if (Peek() == '-' || char.IsDigit(Peek()))
            {
                return ParseNumber();
            }

            var identifier = ReadIdentifier();
            switch (identifier)
            {
                case "null":
                    return Literal(null, typeof(object));
                case "true":
                    return Literal(true, typeof(bool));
                case "false":
                    return Literal(false, typeof(bool));
            }

            if (Peek() == '\'')
            {
                return ParseTypedLiteral(identifier, ReadQuoted());
            }

            SkipWhitespace();
            if (TryChar('('))
            {
                return ParseFunction(identifier);
            }

            return ParseMemberPath(identifier);
        }

        private Expression ParseTypedLiteral(string prefix, string value)
        {
            try
            {
                switch (prefix)
                {
                    case "datetime":
                        return Literal(DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.None), typeof(DateTime));
                    case "datetimeoffset":
                        return Literal(DateTimeOffset.Parse(value, CultureInfo.InvariantCulture), typeof(DateTimeOffset));
                    case "guid":
                        return Literal(Guid.Parse(value), typeof(Guid));
                }
            }
            catch (FormatException)
            {
                throw Error("'{0}' is not a valid {1} literal", value, prefix);
            }

            // OData v3 also defines time, binary and X'…' literals, which Web API OData reads;
            // here they reach this error.
            throw Error("Unknown literal type '{0}'", prefix);
        }

        private Expression ParseNumber()
        {
            var start = position;
            if (Peek() == '-')
            {
                position++;
            }

            while (char.IsDigit(Peek()) || Peek() == '.' || Peek() == 'E' || Peek() == 'e'
                   || ((Peek() == '+' || Peek() == '-') && (text[position - 1] == 'E' || text[position - 1] == 'e')))
            {
                position++;
            }

            var number = text.Substring(start, position - start);
            var suffix = char.ToUpperInvariant(Peek());
            var styles = NumberStyles.Float;
            var culture = CultureInfo.InvariantCulture;
            try
            {
                switch (suffix)
                {
                    case 'M':
                        position++;
                        return Literal(decimal.Parse(number, styles, culture), typeof(decimal));
                    case 'L':
                        position++;
                        return Literal(long.Parse(number, styles, culture), typeof(long));
                    case 'D':
                        position++;
                        return Literal(double.Parse(number, styles, culture), typeof(double));
                    case 'F':
                        position++;
                        return Literal(float.Parse(number, styles, culture), typeof(float));
                }

                int intValue;
                if (int.TryParse(number, NumberStyles.AllowLeadingSign, culture, out intValue))
                {
                    return Literal(intValue, typeof(int));
                }

                long longValue;
                if (long.TryParse(number, NumberStyles.AllowLeadingSign, culture, out longValue))
                {
                    return Literal(longValue, typeof(long));
                }

                return Literal(decimal.Parse(number, styles, culture), typeof(decimal));
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                throw Error("'{0}' is not a valid number", number);
            }
        }

        private Expression ParseFunction(string name)
        {
            var arguments = new List<Expression>();
            if (!TryChar(')'))
            {
                do
                {
                    arguments.Add(ParseOr());
                }
                while (TryChar(','));

                Expect(')');
            }

            // Web API OData's v3 function set also covers length, indexof, substring, replace,
            // tolower, toupper, trim and concat, the date parts year to second, and round, floor
            // and ceiling. Any name other than the three below throws here.
            switch (name)
            {
                case "startswith":
                    return StringFunction(name, "StartsWith", arguments, 0, 1);
                case "endswith":
                    return StringFunction(name, "EndsWith", arguments, 0, 1);
                case "substringof":
                    // substringof(a,b) is true when a occurs in b.
                    return StringFunction(name, "Contains", arguments, 1, 0);
                default:
                    throw Error("Unknown function '{0}'", name);
            }
        }

        private Expression StringFunction(string name, string method, List<Expression> arguments, int instanceIndex, int argumentIndex)
        {
            if (arguments.Count != 2)
            {
                throw Error("The function '{0}' takes two arguments", name);
            }

            var instance = AsString(name, arguments[instanceIndex]);
            var argument = AsString(name, arguments[argumentIndex]);
            Expression call = Expression.Call(instance, typeof(string).GetMethod(method, new[] { typeof(string) }), argument);
            foreach (var operand in new[] { argument, instance }.Where(o => nullPropagation && !literals.Contains(o)))
            {
                call = Expression.AndAlso(Expression.NotEqual(operand, Expression.Constant(null, typeof(string))), call);
            }

            return call;
        }

        private Expression AsString(string function, Expression argument)
        {
            if (literals.Contains(argument) && argument.Type == typeof(object))
            {
                return Literal(null, typeof(string));
            }

            if (argument.Type != typeof(string))
            {
                throw Error("The function '{0}' takes string arguments", function);
            }

            return argument;
        }

        /// <summary>A property path such as Name or Address/City, starting at the entity.</summary>
        private Expression ParseMemberPath(string first)
        {
            var expression = Member(it, first);
            while (TryChar('/'))
            {
                expression = Member(expression, ReadIdentifier());
            }

            return expression;
        }

        private Expression Member(Expression instance, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            // Web API OData matches property names case-sensitively and only against properties in
            // its model. This stub also finds public fields and, failing an exact match, a
            // property that differs only in case.
            MemberInfo member = instance.Type.GetProperty(name, flags) ?? (MemberInfo)instance.Type.GetField(name, flags)
                ?? instance.Type.GetProperty(name, flags | BindingFlags.IgnoreCase);
            if (member == null)
            {
                throw Error("Could not find a property named '{0}' on type '{1}'", name, instance.Type.FullName);
            }

            var access = Expression.MakeMemberAccess(instance, member);
            if (!nullPropagation || instance == it || instance.Type.IsValueType)
            {
                return access;
            }

            var resultType = ToNullable(access.Type);
            return Expression.Condition(
                Expression.Equal(instance, Expression.Constant(null, instance.Type)),
                Expression.Constant(null, resultType),
                Expression.Convert(access, resultType));
        }

        private Expression BindComparison(string op, Expression left, Expression right)
        {
            // A boolean function compared with a boolean literal, e.g. startswith(Name,'A') eq true.
            var literalBool = literals.Contains(right) && right.Type == typeof(bool) && !literals.Contains(left)
                              && left.Type == typeof(bool) && (left.NodeType == ExpressionType.Call || left.NodeType == ExpressionType.AndAlso);
            if (literalBool && (op == "eq" || op == "ne"))
            {
                var isTrue = (bool)((ConstantExpression)right).Value == (op == "eq");
                return isTrue ? left : Expression.Not(left);
            }

            Coerce(ref left, ref right);
            if (left.Type == typeof(string) && op != "eq" && op != "ne")
            {
                left = Expression.Call(StringCompare, left, right);
                right = Expression.Constant(0);
            }

            try
            {
                switch (op)
                {
                    case "eq":
                        return Expression.Equal(left, right);
                    case "ne":
                        return Expression.NotEqual(left, right);
                    case "gt":
                        return Expression.GreaterThan(left, right);
                    case "ge":
                        return Expression.GreaterThanOrEqual(left, right);
                    case "lt":
                        return Expression.LessThan(left, right);
                    default:
                        return Expression.LessThanOrEqual(left, right);
                }
            }
            catch (InvalidOperationException)
            {
                throw Error("The operator '{0}' cannot compare {1} with {2}", op, left.Type.Name, right.Type.Name);
            }
        }

        /// <summary>Gives both sides of a comparison one type: literals take the other side's type, nullable wins.</summary>
        private void Coerce(ref Expression left, ref Expression right)
        {
            var leftLiteral = literals.Contains(left);
            var rightLiteral = literals.Contains(right);
            if (rightLiteral && !leftLiteral)
            {
                right = ConvertLiteral((ConstantExpression)right, left.Type);
            }
            else if (leftLiteral && !rightLiteral)
            {
                left = ConvertLiteral((ConstantExpression)left, right.Type);
            }

            if (left.Type == right.Type)
            {
                return;
            }

            var leftBase = Nullable.GetUnderlyingType(left.Type) ?? left.Type;
            var rightBase = Nullable.GetUnderlyingType(right.Type) ?? right.Type;
            if (leftBase != rightBase)
            {
                var leftRank = Array.IndexOf(NumericOrder, leftBase);
                var rightRank = Array.IndexOf(NumericOrder, rightBase);
                if (leftRank < 0 || rightRank < 0)
                {
                    return;
                }

                leftBase = rightBase = NumericOrder[Math.Max(leftRank, rightRank)];
            }

            var nullable = left.Type != leftBase || right.Type != rightBase || IsNullLiteral(left) || IsNullLiteral(right);
            var target = nullable ? ToNullable(leftBase) : leftBase;
            left = IsNullLiteral(left) ? Expression.Constant(null, target) : Expression.Convert(left, target);
            right = IsNullLiteral(right) ? Expression.Constant(null, target) : Expression.Convert(right, target);
        }

        private Expression ConvertLiteral(ConstantExpression literal, Type target)
        {
            if (literal.Value == null)
            {
                return target.IsValueType && Nullable.GetUnderlyingType(target) == null
                    ? Literal(null, ToNullable(target))
                    : Literal(null, target);
            }

            var targetBase = Nullable.GetUnderlyingType(target) ?? target;
            var value = literal.Value;
            try
            {
                if (targetBase.IsInstanceOfType(value))
                {
                    return Literal(value, target);
                }

                if (targetBase.IsEnum)
                {
                    value = value is string ? Enum.Parse(targetBase, (string)value, true) : Enum.ToObject(targetBase, value);
                }
                else if (targetBase == typeof(DateTimeOffset) && value is DateTime)
                {
                    value = new DateTimeOffset((DateTime)value);
                }
                else if (targetBase == typeof(DateTime) && value is string)
                {
                    value = DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                }
                else if (targetBase == typeof(Guid) && value is string)
                {
                    value = Guid.Parse((string)value);
                }
                else if ((targetBase.IsPrimitive || targetBase == typeof(decimal)) && (value.GetType().IsPrimitive || value is decimal))
                {
                    value = Convert.ChangeType(value, targetBase, CultureInfo.InvariantCulture);
                }
                else
                {
                    throw Error("The literal '{0}' cannot be compared with a value of type {1}", value, targetBase.Name);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is InvalidCastException)
            {
                throw Error("The literal '{0}' cannot be compared with a value of type {1}", value, targetBase.Name);
            }

            return Literal(value, target);
        }

        private Expression ToBoolean(Expression expression)
        {
            if (expression.Type == typeof(bool))
            {
                return expression;
            }

            if (expression.Type == typeof(bool?))
            {
                return Expression.Equal(expression, Expression.Constant(true, typeof(bool?)));
            }

            throw Error("A boolean expression is expected at position {0}", position);
        }

        private Expression Literal(object value, Type type)
        {
            var constant = Expression.Constant(value, type);
            literals.Add(constant);
            return constant;
        }

        private bool IsNullLiteral(Expression expression)
        {
            return literals.Contains(expression) && ((ConstantExpression)expression).Value == null;
        }

        private static Type ToNullable(Type type)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? typeof(Nullable<>).MakeGenericType(type) : type;
        }

        private string TryComparisonOperator()
        {
            foreach (var op in new[] { "eq", "ne", "gt", "ge", "lt", "le" })
            {
                if (TryKeyword(op))
                {
                    return op;
                }
            }

            return null;
        }

        /// <summary>Reads the keyword if it comes next as a whole word.</summary>
        private bool TryKeyword(string keyword)
        {
            SkipWhitespace();
            var end = position + keyword.Length;
            if (end > text.Length || string.CompareOrdinal(text, position, keyword, 0, keyword.Length) != 0
                || (end < text.Length && IsIdentifierChar(text[end])))
            {
                return false;
            }

            position = end;
            return true;
        }

        private string ReadIdentifier()
        {
            SkipWhitespace();
            var start = position;
            while (position < text.Length && IsIdentifierChar(text[position]))
            {
                position++;
            }

            if (start == position)
            {
                throw Error(position < text.Length ? "Unexpected '{0}' at position {1}" : "Unexpected end of '{2}'", Peek(), position, text);
            }

            return text.Substring(start, position - start);
        }

        /// <summary>Reads a quoted literal; a doubled quote stands for one quote.</summary>
        private string ReadQuoted()
        {
            position++;
            var value = new System.Text.StringBuilder();
            while (true)
            {
                if (position >= text.Length)
                {
                    throw Error("Unterminated string literal in '{0}'", text);
                }

                var c = text[position++];
                if (c == '\'')
                {
                    if (Peek() != '\'')
                    {
                        return value.ToString();
                    }

                    position++;
                }

                value.Append(c);
            }
        }

        private bool TryChar(char c)
        {
            SkipWhitespace();
            if (Peek() != c)
            {
                return false;
            }

            position++;
            return true;
        }

        private void Expect(char c)
        {
            if (!TryChar(c))
            {
                throw Error("'{0}' expected at position {1} of '{2}'", c, position, text);
            }
        }

        private void ExpectEnd()
        {
            SkipWhitespace();
            if (position < text.Length)
            {
                throw Error("Unexpected '{0}' at position {1} of '{2}'", text.Substring(position), position, text);
            }
        }

        private char Peek()
        {
            return position < text.Length ? text[position] : '\0';
        }

        private void SkipWhitespace()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private static bool IsIdentifierChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private static ODataParseException Error(string format, params object[] args)
        {
            return new ODataParseException(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}

/*
 * Walks a LINQ predicate expression tree and turns it into filter text, recording each comparison
 * or string-method test as a WhereClause along the way. Parse starts the walk from the expression
 * given to the constructor. VisitBinary handles and/or nodes and comparisons, VisitMethodCall
 * handles StartsWith, EndsWith and Contains calls, and VisitConstant writes constants reached
 * directly. All of them append to one shared StringBuilder, mostly one space-terminated term at a
 * time, and the leaf tests also add to the clause list that Values exposes. A node shape that none
 * of them matches throws InvalidQueryException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using QueryProvider.Clauses;
using QueryProvider.Helpers;

namespace QueryProvider.ExpressionParsers
{
    internal class WhereExpressionParser : QueryProvider.Helpers.ExpressionVisitor
    {
        /// <summary>
        /// Root of the predicate tree; nothing is walked until Parse is called.
        /// </summary>
        private Expression originalExpression;
        /// <summary>
        /// Collects the filter text in visit order; it is never cleared, so a second Parse call
        /// appends a second copy.
        /// </summary>
        private readonly StringBuilder commandBuilder;
        /// <summary>
        /// Holds one entry per comparison or string-method test, in the same left-to-right order as
        /// the text; the and/or structure is not kept here.
        /// </summary>
        private List<WhereClause> whereClauses = new List<WhereClause>();

        public WhereExpressionParser(Expression expression)
        {
            originalExpression = expression;
            commandBuilder = new StringBuilder();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see clauses added by later Parse
        /// calls and can change the list.
        /// </summary>
        public ICollection<WhereClause> Values
        {
            get
            {
                return whereClauses;
            }
        }

        /// <summary>
        /// Walks the whole tree once and then returns everything written so far; Values stays empty
        /// until this has run.
        /// </summary>
        public string Parse()
        {
            Visit(originalExpression);
            return commandBuilder.ToString();
        }

        /// <summary>
        /// Used for a constant the walk reaches directly rather than as an operand of a comparison
        /// or method call handled below; it writes the formatted value and a space and records no
        /// clause.
        /// </summary>
        protected override Expression VisitConstant(ConstantExpression c)
        {
            commandBuilder.Append(ConstantValueHelper.Value(c.Value)).Append(" ");
            return c;
        }

        protected override Expression VisitBinary(BinaryExpression binaryExpression)
        {
            // Operands are visited left then right; an "or" under an "and" is wrapped in
            // parentheses, so grouping in the source tree is kept: a && (b || c) yields
            // "a and (b or c )".
            if (binaryExpression.NodeType == ExpressionType.AndAlso)
            {
                this.VisitAndOperand(binaryExpression.Left);
                commandBuilder.Append("and ");
                this.VisitAndOperand(binaryExpression.Right);
            }
            else if (binaryExpression.NodeType == ExpressionType.OrElse)
            {
                this.Visit(binaryExpression.Left);
                commandBuilder.Append("or ");
                this.Visit(binaryExpression.Right);
            }
            else
            {
                // Turns each side into a property or constant operand; for x.Age > 18 the left is
                // property Age and the right is constant 18. An unsupported side shape throws
                // inside the extraction.
                WhereFilterMember[] clauseItems = ExtractLeftAndRightSide(binaryExpression);
                if (clauseItems == null || clauseItems.Length != 2)
                {
                    throw new InvalidQueryException(Strings.UnsupportedWhereExpression);
                }
                // Text is written as left operand, operator, right operand, so x.Age > 18 gives
                // "Age gt " followed by the formatted 18 and a space. Only the property name is
                // written; a ToUpper or ToLower setting exists only on the recorded operand.
                commandBuilder.Append(clauseItems[0].ToString()).Append(" ");
                WhereFilterOperator whereOperator;
                // Only the six comparison node types map to operators. Anything else, such as
                // arithmetic, throws after the left operand has already been appended to the
                // builder.
                switch (binaryExpression.NodeType)
                {
                    case ExpressionType.Equal:
                        whereOperator = WhereFilterOperator.Equals;
                        commandBuilder.Append("eq ");
                        break;

                    case ExpressionType.GreaterThan:
                        whereOperator = WhereFilterOperator.GreaterThan;
                        commandBuilder.Append("gt ");
                        break;

                    case ExpressionType.GreaterThanOrEqual:
                        whereOperator = WhereFilterOperator.GreaterThanOrEqualTo;
                        commandBuilder.Append("ge ");
                        break;

                    case ExpressionType.LessThan:
                        whereOperator = WhereFilterOperator.LessThan;
                        commandBuilder.Append("lt ");
                        break;

                    case ExpressionType.LessThanOrEqual:
                        whereOperator = WhereFilterOperator.LessThanOrEqualTo;
                        commandBuilder.Append("le ");
                        break;

                    case ExpressionType.NotEqual:
                        whereOperator = WhereFilterOperator.NotEquals;
                        commandBuilder.Append("ne ");
                        break;

                    default:
                        throw new InvalidQueryException(Strings.UnsupportedWhereExpression);
                }
                commandBuilder.Append(clauseItems[1].ToString()).Append(" ");
                // The clause is added only after both operands and the operator are written, so on
                // a successful parse the list and the text stay in step.
                whereClauses.Add(new WhereClause(clauseItems[0], clauseItems[1], whereOperator));
            }
            return binaryExpression;
        }

        /// <summary>
        /// Only an or-group needs brackets inside an and, because and binds tighter; nested and
        /// nodes and leaf tests are visited without them.
        /// </summary>
        private void VisitAndOperand(Expression operand)
        {
            bool isOrGroup = operand.NodeType == ExpressionType.OrElse;
            if (isOrGroup)
            {
                commandBuilder.Append("(");
            }

            this.Visit(operand);
            if (isOrGroup)
            {
                commandBuilder.Append(") ");
            }
        }

        protected override Expression VisitMethodCall(MethodCallExpression m)
        {
            // Stays null unless every shape check below passes; a null clause at the end means the
            // call is unsupported, and the method throws.
            WhereClause clause = null;
            MethodCallExpression methodExpression = m;
            // For x.Name.StartsWith("a") the call's target is the member x.Name; this is replaced
            // below when the target is itself a call.
            MemberExpression memberExpression = methodExpression.Object as MemberExpression;
            WhereFilterCaseSensitivity caseSensitivity = WhereFilterCaseSensitivity.None;

            // Handles one wrapped call such as x.Name.ToUpper().StartsWith("A"). The inner call
            // must be a parameterless instance method returning string and named ToUpper or
            // ToLower, and its target then becomes the member; any other inner call throws at
            // once.
            if (m.Object != null && m.Object.NodeType == ExpressionType.Call)
            {
                MethodCallExpression childExpression = (MethodCallExpression)m.Object;
                memberExpression = childExpression.Object as MemberExpression;

                if (childExpression.Arguments.Count == 0
                    && childExpression.Method.ReturnType == typeof(string)
                    && !childExpression.Method.IsStatic)
                {
                    if (childExpression.Method.Name == "ToUpper")
                    {
                        caseSensitivity = WhereFilterCaseSensitivity.ToUpper;
                    }
                    else if (childExpression.Method.Name == "ToLower")
                    {
                        caseSensitivity = WhereFilterCaseSensitivity.ToLower;
                    }
                    else
                    {
                        throw new InvalidQueryException(Strings.UnsupportedWhereExpression);
                    }
                }
                else
                {
                    throw new InvalidQueryException(Strings.UnsupportedWhereExpression);
                }
            }

            if (memberExpression != null)
            {
                string memberName = memberExpression.Member.Name;

                // The outer method must be an instance method returning bool with a single string
                // parameter, which the string StartsWith, EndsWith and Contains overloads that
                // take a string all satisfy.
                MethodInfo methodInfo = methodExpression.Method;
                if (methodInfo.ReturnType == typeof(bool) && !methodInfo.IsStatic)
                {
                    ParameterInfo[] parameterInfo = methodInfo.GetParameters();

                    if (parameterInfo != null && parameterInfo.Length == 1 && parameterInfo[0].ParameterType == typeof(string))
                    {
                        WhereFilterOperator? whereFilterOperator = null;

                        // The method name chooses both the operator and the opening text; any
                        // other name leaves the operator null and ends in the exception.
                        if (methodInfo.Name == "StartsWith")
                        {
                            whereFilterOperator = WhereFilterOperator.StartsWith;
                            this.commandBuilder.Append("startswith(");
                        }
                        else if (methodInfo.Name == "EndsWith")
                        {
                            whereFilterOperator = WhereFilterOperator.EndsWith;
                            this.commandBuilder.Append("endswith(");
                        }
                        else if (methodInfo.Name == "Contains")
                        {
                            whereFilterOperator = WhereFilterOperator.Contains;
                            // Contains is written as substringof(value,field): true when the
                            // field contains the value. The WhereClause operator string for it is
                            // "contains".
                            this.commandBuilder.Append("substringof(");
                        }

                        if (whereFilterOperator != null)
                        {
                            // StartsWith and EndsWith put the field first, so
                            // x.Name.StartsWith("a") writes startswith(Name, then the formatted
                            // "a", then ") eq true ".
                            if (whereFilterOperator != WhereFilterOperator.Contains)
                            {
                                commandBuilder.Append(memberName).Append(",");
                            }

                            // Only a literal argument is accepted; an argument that is any other
                            // node, such as a member access, leaves the clause null and leads to
                            // the exception.
                            if (methodExpression.Arguments != null && methodExpression.Arguments.Count == 1)
                            {
                                ConstantExpression argumentExpression = methodExpression.Arguments[0] as ConstantExpression;

                                if (argumentExpression != null)
                                {
                                    commandBuilder.Append(ConstantValueHelper.Value(argumentExpression.Value));
                                    if (whereFilterOperator == WhereFilterOperator.Contains)
                                    {
                                        commandBuilder.Append(",").Append(memberName);
                                    }
                                    // The call itself yields a bool, so the text compares it with
                                    // true to form a complete test.
                                    commandBuilder.Append(") eq true ");

                                    // The case setting from an inner ToUpper or ToLower call is
                                    // kept only on the property operand; the written text carries
                                    // the bare member name.
                                    clause = new WhereClause(new WhereFilterPropertyMember(memberName, caseSensitivity),
                                                             new WhereFilterConstantMember(argumentExpression.Value),
                                                             whereFilterOperator.Value);
                                }
                            }
                        }
                    }
                }
            }

            if (clause == null)
            {
                throw new InvalidQueryException(Strings.UnsupportedWhereExpression);
            }

            // Reached only when a clause was built, so each accepted method call adds exactly one
            // entry.
            whereClauses.Add(clause);
            return m;
        }
        /// <summary>
        /// Always returns two operands; each side is converted on its own, and a failure on either
        /// side throws.
        /// </summary>
        private static WhereFilterMember[] ExtractLeftAndRightSide(BinaryExpression binaryExpression)
        {
            return new[] { ExtractBinaryExpressionSide(binaryExpression.Left), ExtractBinaryExpressionSide(binaryExpression.Right) };
        }

        /// <summary>
        /// Converts one side of a comparison into an operand. A constant keeps its value, a member
        /// access becomes a property path, and a parameterless ToLower or ToUpper on a member
        /// becomes a property with that case setting; every other shape throws.
        /// </summary>
        private static WhereFilterMember ExtractBinaryExpressionSide(Expression expression)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.Constant:
                        object constantValue = ((ConstantExpression) expression).Value;
                        return new WhereFilterConstantMember(constantValue);

                case ExpressionType.MemberAccess:
                        // Uses the member's printed form to get the path below the lambda
                        // parameter. For x.Address.City, rawName is "x.Address.City" and the text
                        // after the first dot is "Address.City"; that differs from Member.Name
                        // "City", so the dots become slashes, giving "Address/City".
                        string rawName = expression.ToString();
                        int pos = rawName.IndexOf('.');
                        string name = rawName.Substring(pos + 1);
                        if (name != ((MemberExpression)expression).Member.Name)
                        {
                            name = name.Replace('.', '/');
                            return new WhereFilterPropertyMember(name);
                        }

                        // A direct member such as x.Name gives "Name", which equals Member.Name,
                        // so it is used as is.
                        return new WhereFilterPropertyMember(
                                  ((MemberExpression) expression).Member.Name);

                case ExpressionType.Call:
                        MethodCallExpression methodExpression = (MethodCallExpression) expression;

                        // Here the name taken is Member.Name alone, so a nested member such as
                        // x.Address.City.ToLower() records "City" rather than a slash path.
                        if (methodExpression.Arguments.Count == 0 && methodExpression.Method.ReturnType == typeof (string) &&  !methodExpression.Method.IsStatic &&
                           methodExpression.Object.NodeType == ExpressionType.MemberAccess)
                        {
                            if (methodExpression.Method.Name == "ToLower")
                            {
                                return new WhereFilterPropertyMember(((MemberExpression)methodExpression.Object).Member.Name, WhereFilterCaseSensitivity.ToLower);
                            }
                            
                            if (methodExpression.Method.Name == "ToUpper")
                            {
                                return new WhereFilterPropertyMember(((MemberExpression)methodExpression.Object).Member.Name, WhereFilterCaseSensitivity.ToUpper);
                            }
                        }

                        // A call that is not ToLower or ToUpper on a member falls through to the
                        // exception below.
                        break;
            }

            throw new InvalidQueryException(Strings.UnsupportedWhereExpression);
        }
    }
}

/*
 * Translates a filter expression tree into a System.Linq.Expressions predicate body built on a
 * caller-supplied parameter. The tree is first run through FilterExpressionPreProcessor, then each
 * node's Visit leaves its translation in m_result, which the And, Or and Not visits read right
 * after visiting each child. Leaf comparisons pick a path from the runtime type of the filter
 * value and the operator, unwrap nullable and enum member types, and fall back to CompareTo or
 * Equals calls when the types still differ. A null result stands for always true and the shared 1
 * != 1 expression for always false; the composite visits and GetExpression fold these markers
 * away.
 */
namespace Xceed.Silverlight.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    
    internal sealed class LinqExpressionBuilder : FilterExpressionVisitor {
        private FilterExpressionPreProcessor m_preProcessor;
        private FilterExpressionPreProcessorResult m_preProcessorResult;
        /// <summary>
        /// Output slot of the most recent visit: every Visit overload returns void and writes its
        /// translation here, so a composite visit must read it before visiting the next child.
        /// </summary>
        private Expression m_result;
        /// <summary>
        /// The lambda parameter that every member access is built on; the expression from
        /// GetExpression only makes sense inside a lambda that declares this same parameter.
        /// </summary>
        private ParameterExpression m_parameter;
        /// <summary>
        /// Turns the parameter and a member name into that member's value expression; all member
        /// access in this class goes through GetItemMemberValue and this delegate.
        /// </summary>
        private Func<ParameterExpression, string, Expression> m_getItemMemberValue;
        
        /// <summary>
        /// The always-true marker is null itself, so any null m_result, such as the result of an
        /// And whose children were all true, reads as true.
        /// </summary>
        internal static readonly Expression TrueExpression = null;
        /// <summary>
        /// The always-false marker is this single shared instance, detected by reference equality,
        /// so a separately built 1 != 1 would be treated as an ordinary comparison.
        /// </summary>
        internal static readonly Expression FalseExpression = Expression.NotEqual(Expression.Constant(1), Expression.Constant(1));
        
        /// <summary>
        /// Only parameter and getItemMemberValue are checked here; the filter expression and
        /// getItemMemberType go to the preprocessor, which runs later in GetFirstExpression.
        /// </summary>
        internal LinqExpressionBuilder(FilterExpressionBase expression, ParameterExpression parameter, Func<ParameterExpression, string, Expression> getItemMemberValue, Func<string, Type> getItemMemberType) {
            if ((parameter == null)) {
                throw new System.ArgumentNullException("parameter");
            }
            if ((getItemMemberValue == null)) {
                throw new System.ArgumentNullException("getItemMemberValue");
            }
            this.m_parameter = parameter;
            this.m_getItemMemberValue = getItemMemberValue;
            this.m_preProcessor = new FilterExpressionPreProcessor(expression, getItemMemberType);
        }
        
        protected override void Initialize() {
            // Clears the previous run's output so a stale translation is not returned from a new
            // run.
            this.m_result = null;
            base.Initialize();
        }
        
        protected override FilterExpressionBase GetFirstExpression() {
            // Keeps the preprocessor result because GetExpression reads its Target when the visit
            // produces no expression; this is the only place it is assigned.
            this.m_preProcessorResult = this.m_preProcessor.GetResult();
            return this.m_preProcessorResult.Expression;
        }
        
        protected internal override void Visit(FilterExpression expression) {
            object value = expression.Value;
            Type valueType = ((value != null) 
                        ? value.GetType() : null);
            FilterOperator op = expression.FilterOperator;
            if ((value == null)) {
                this.m_result = this.HandleNullValue(expression);
            }
            else {
                // Booleans are tested before IComparable because bool also implements IComparable;
                // routing them to the equality path means only Equal and NotEqual are accepted, so
                // GreaterThan on a bool value throws.
                if (typeof(bool).IsAssignableFrom(valueType)) {
                    this.m_result = this.HandleBooleanValue(expression);
                }
                else {
                    // Other comparable values, such as numbers, strings, dates and enums, get
                    // ordering and string operators through Compare.
                    if (typeof(System.IComparable).IsAssignableFrom(valueType)) {
                        this.m_result = this.HandleComparableValue(expression);
                    }
                    else {
                        // A non-null value that is not comparable can only be tested for equality;
                        // any other operator throws below.
                        if (((op == FilterOperator.Equal) 
                                    || (op == FilterOperator.NotEqual))) {
                            this.m_result = this.HandleEquatableValue(expression);
                        }
                        else {
                            throw new System.InvalidOperationException("An attempt was made to use an unsupported filter expression.");
                        }
                    }
                }
            }
        }
        
        protected internal override void Visit(AndFilterExpression expression) {
            List<Expression> comparision = new List<Expression>();
            // Children are visited in order; a false child ends the loop early, so later children
            // are never translated.
            foreach (FilterExpressionBase childExpression in expression.ChildExpressions) {
                this.Visit(childExpression);
                Expression res = this.m_result;
                if ((res == LinqExpressionBuilder.FalseExpression)) {
                    this.m_result = res;
                    return;
                }
                // Null children are the true marker and drop out, since x && true is x.
                if (((res != null) 
                            && (res != LinqExpressionBuilder.TrueExpression))) {
                    comparision.Add(res);
                }
            }
            // With no operands left, this yields null, the true marker; for example an And whose
            // two children both came back true becomes true.
            this.m_result = LinqExpressionBuilder.BalanceExpressionTree(comparision, Expression.AndAlso);
        }
        
        protected internal override void Visit(OrFilterExpression expression) {
            List<Expression> comparision = new List<Expression>();
            // Separates an Or with no children, which falls through to BalanceExpressionTree and
            // yields null (true), from one whose children all came back false.
            bool hasChild = false;
            foreach (FilterExpressionBase childExpression in expression.ChildExpressions) {
                this.Visit(childExpression);
                hasChild = true;
                Expression res = this.m_result;
                // A null child is the true marker, and x || true is true, so the remaining
                // children are skipped.
                if ((res == LinqExpressionBuilder.TrueExpression)) {
                    this.m_result = res;
                    return;
                }
                if (((res != null) 
                            && (res != LinqExpressionBuilder.FalseExpression))) {
                    comparision.Add(res);
                }
            }
            // If every child was false, the list is empty and the result is FalseExpression.
            this.m_result = ((comparision.Count == 0) && hasChild)
                        ? LinqExpressionBuilder.FalseExpression
                        : LinqExpressionBuilder.BalanceExpressionTree(comparision, Expression.OrElse);
        }
        
        protected internal override void Visit(NotFilterExpression expression) {
            this.Visit(expression.ChildExpression);
            Expression res = this.m_result;
            // The markers are swapped instead of wrapped, so Not of an always-true child becomes
            // the shared FalseExpression that the And and Or visits recognize by reference.
            if ((res == LinqExpressionBuilder.TrueExpression)) {
                res = LinqExpressionBuilder.FalseExpression;
            }
            else {
                if ((res == LinqExpressionBuilder.FalseExpression)) {
                    res = LinqExpressionBuilder.TrueExpression;
                }
                else {
                    if ((res != null)) {
                        res = Expression.Not(res);
                    }
                }
            }
            this.m_result = res;
        }
        
        /// <summary>
        /// Runs the visit; when nothing was produced, the preprocessor's Target decides between the
        /// true marker (null) and FalseExpression, otherwise the translation is returned as is,
        /// which may itself be null or FalseExpression.
        /// </summary>
        internal Expression GetExpression() {
            this.Visit();
            if (((this.m_result == null) 
                        && (this.m_preProcessorResult.Target == PreProcessResult.TargetAll))) {
                return LinqExpressionBuilder.TrueExpression;
            }
            if (((this.m_result == null) 
                        && (this.m_preProcessorResult.Target == PreProcessResult.TargetNone))) {
                return LinqExpressionBuilder.FalseExpression;
            }
            return this.m_result;
        }
        
        /// <summary>
        /// Combines operands pairwise, round by round, so tree depth grows with log2 of the count
        /// instead of linearly while left-to-right order is kept. For a, b, c, d, e: round one
        /// gives (a,b), (c,d), e; round two gives ((a,b),(c,d)), e; round three joins those two. A
        /// null or empty sequence returns null.
        /// </summary>
        private static Expression BalanceExpressionTree(IEnumerable<Expression> expressions, Func<Expression, Expression, Expression> combiner) {
            if ((combiner == null)) {
                throw new System.ArgumentNullException("combiner");
            }
            if (((expressions == null) 
                        || (Enumerable.Any(expressions) == false))) {
                return null;
            }
            Queue<Expression> queue = new Queue<Expression>(expressions);
            if ((queue.Count > 1)) {
                // Holds the next round; each round halves the count, rounding up, which is the
                // initial capacity given here.
                Queue<Expression> queue2 = new Queue<Expression>(((queue.Count + 1) 
                                / 2));
                while ((queue.Count > 1)) {
                    while ((queue.Count > 0)) {
                        Expression queueResult = queue.Dequeue();
                        if ((queue.Count > 0)) {
                            queueResult = combiner(queueResult, queue.Dequeue());
                        }
                        queue2.Enqueue(queueResult);
                    }
                    // The inner loop has drained queue, so after the swap queue2 is empty and
                    // ready for the next round.
                    Queue<Expression> tmp = queue;
                    queue = queue2;
                    queue2 = tmp;
                }
            }
            // Exactly one expression remains here, including when the input had a single element.
            return queue.Dequeue();
        }
        
        /// <summary>
        /// A null value supports only Equal and NotEqual, and only when DataUtils.IsNullableType
        /// accepts the member's type; any other operator or member type throws.
        /// </summary>
        private Expression HandleNullValue(FilterExpression expression) {
            Expression expr = this.GetItemMemberValue(expression.MemberName);
            if (DataUtils.IsNullableType(expr.Type)) {
                FilterOperator op = expression.FilterOperator;
                if ((op == FilterOperator.Equal)) {
                    return LinqExpressionBuilder.CompareEqualNull(expr);
                }
                else {
                    if ((op == FilterOperator.NotEqual)) {
                        return LinqExpressionBuilder.CompareNotEqualNull(expr);
                    }
                }
            }
            throw new System.InvalidOperationException("An attempt was made to use an unsupported filter expression.");
        }
        
        private Expression HandleBooleanValue(FilterExpression expression) {
            // Booleans get no ordering here, so they share the equality-only path.
            return this.HandleEquatableValue(expression);
        }
        
        private Expression HandleComparableValue(FilterExpression expression) {
            Expression memberValue = this.GetItemMemberValue(expression.MemberName);
            ConstantExpression constant = Expression.Constant(expression.Value);
            FilterOperator op = expression.FilterOperator;
            // An unset IsCaseSensitive means case-sensitive.
            bool isCaseSensitive = expression.IsCaseSensitive.GetValueOrDefault(true);
            return LinqExpressionBuilder.Compare(memberValue, constant, op, isCaseSensitive);
        }
        
        private Expression HandleEquatableValue(FilterExpression expression) {
            Expression memberValue = this.GetItemMemberValue(expression.MemberName);
            ConstantExpression constant = Expression.Constant(expression.Value);
            FilterOperator op = expression.FilterOperator;
            if ((op == FilterOperator.Equal)) {
                return LinqExpressionBuilder.CompareEqual(memberValue, constant);
            }
            else {
                if ((op == FilterOperator.NotEqual)) {
                    return LinqExpressionBuilder.CompareNotEqual(memberValue, constant);
                }
            }
            throw new System.InvalidOperationException("An attempt was made to use an unsupported filter expression.");
        }
        
        /// <summary>
        /// Equal and NotEqual go to their own builders; ordering and string operators first bring
        /// member and constant to one type, then hand off to CompareValues, recursing after each
        /// conversion.
        /// </summary>
        private static Expression Compare(Expression memberValue, ConstantExpression constant, FilterOperator op, bool isCaseSensitive) {
            if ((op == FilterOperator.Equal)) {
                return LinqExpressionBuilder.CompareEqual(memberValue, constant, isCaseSensitive);
            }
            else {
                if ((op == FilterOperator.NotEqual)) {
                    return LinqExpressionBuilder.CompareNotEqual(memberValue, constant, isCaseSensitive);
                }
            }
            // The constant carries the boxed value's runtime type, which is never a Nullable<T>,
            // so a nullable member is unwrapped to match; for example an int? member against 5
            // becomes Convert(member, int) compared with 5.
            memberValue = LinqExpressionBuilder.ConvertToUnderlyingType(memberValue);
            Type type = memberValue.Type;
            Type constantType = constant.Type;
            if ((type == constantType)) {
                return LinqExpressionBuilder.CompareValues(memberValue, constant, op, isCaseSensitive);
            }
            else {
                // The constant's type derives from or implements the member type, so the value is
                // converted to the member type with Convert.ChangeType and the comparison is
                // retried.
                if (((type != typeof(object)) 
                            && type.IsAssignableFrom(constantType))) {
                    constant = Expression.Constant(System.Convert.ChangeType(constant.Value, type, null));
                    return LinqExpressionBuilder.Compare(memberValue, constant, op, isCaseSensitive);
                }
                else {
                    // Mixed comparable types go through CompareTo: the member becomes
                    // member.CompareTo(constant) and the constant becomes int 0, so on the
                    // recursive pass both sides are int and GreaterThan turns into
                    // member.CompareTo(c) > 0.
                    if (typeof(System.IComparable).IsAssignableFrom(type)) {
                        MethodInfo compareToMethod = type.GetMethod("CompareTo", new Type[] {
                                constantType});
                        if ((compareToMethod != null)) {
                            // The overload found may take a wider parameter than the constant's
                            // type, so the constant is retyped to that parameter for
                            // Expression.Call.
                            Type argType = compareToMethod.GetParameters()[0].ParameterType;
                            if ((constantType != argType)) {
                                constant = Expression.Constant(constant.Value, argType);
                            }
                            memberValue = Expression.Call(memberValue, compareToMethod, constant);
                            constant = Expression.Constant(0, memberValue.Type);
                            return LinqExpressionBuilder.Compare(memberValue, constant, op, isCaseSensitive);
                        }
                    }
                    else {
                        // Object is not IComparable, so an object-typed member reaches this branch
                        // and is cast to the constant's type for a typed comparison on retry.
                        if (((type == typeof(object)) 
                                    && (constantType != typeof(object)))) {
                            memberValue = Expression.Convert(memberValue, constantType);
                            return LinqExpressionBuilder.Compare(memberValue, constant, op, isCaseSensitive);
                        }
                    }
                }
            }
            // Reached when no conversion applies, including a comparable member type without a
            // usable CompareTo overload.
            throw new System.InvalidOperationException("Unable to compare the values.");
        }
        
        private static Expression CompareEqual(Expression expression, ConstantExpression constant) {
            return LinqExpressionBuilder.CompareEqual(expression, constant, true);
        }
        
        /// <summary>
        /// Builds member == constant, first bringing both sides to one type by the same steps as
        /// Compare and, if that fails, falling back to a call to Equals.
        /// </summary>
        private static Expression CompareEqual(Expression memberValue, ConstantExpression constant, bool isCaseSensitive) {
            if ((constant.Value == null)) {
                return LinqExpressionBuilder.CompareEqualNull(memberValue);
            }
            memberValue = LinqExpressionBuilder.ConvertToUnderlyingType(memberValue);
            Type type = memberValue.Type;
            Type constantType = constant.Type;
            if ((type == constantType)) {
                Expression result;
                // Case-insensitive string equality lowers both sides; the null test comes first in
                // AndAlso because ToLower on a null member would throw, so a null member simply
                // fails to match.
                if (((typeof(string) == constantType) && (isCaseSensitive == false))) {
                    MethodInfo toLowerMethod = typeof(string).GetMethod("ToLower", new Type[0]);
                    var nullConstant = Expression.Constant(null, typeof(string));
                    var memberValueNotNull = Expression.NotEqual(memberValue, nullConstant);
                    memberValue = Expression.Call(memberValue, toLowerMethod);
                    var constantToLower = Expression.Call(constant, toLowerMethod);
                    var stringCompares = Expression.Equal(memberValue, constantToLower);
                    return Expression.AndAlso(memberValueNotNull, stringCompares);
                }
                else {
                    result = constant;
                }
                return Expression.Equal(memberValue, result);
            }
            else {
                if (((type != typeof(object)) 
                            && type.IsAssignableFrom(constantType))) {
                    constant = Expression.Constant(System.Convert.ChangeType(constant.Value, type, null));
                    return LinqExpressionBuilder.CompareEqual(memberValue, constant, isCaseSensitive);
                }
                else {
                    if (((type == typeof(object)) 
                                && (constantType != typeof(object)))) {
                        memberValue = Expression.Convert(memberValue, constantType);
                        return LinqExpressionBuilder.CompareEqual(memberValue, constant, isCaseSensitive);
                    }
                }
            }
            // Fallback: the default binder of Type.GetMethod may pick an Equals overload whose
            // parameter is wider than the constant's type, and the call's result is compared with
            // true.
            MethodInfo equalsMethod = type.GetMethod("Equals", new Type[] {
                    constantType});
            if ((equalsMethod != null)) {
                Type argType = equalsMethod.GetParameters()[0].ParameterType;
                if ((constantType != argType)) {
                    constant = Expression.Constant(constant.Value, argType);
                }
                return Expression.Equal(Expression.Call(memberValue, equalsMethod, constant), Expression.Constant(true));
            }
            throw new System.InvalidOperationException("Unable to compare the values.");
        }
        
        private static Expression CompareNotEqual(Expression expression, ConstantExpression constant) {
            return LinqExpressionBuilder.CompareNotEqual(expression, constant, true);
        }
        
        /// <summary>
        /// Mirror of CompareEqual; the Equals fallback compares the call's result with false
        /// instead of true.
        /// </summary>
        private static Expression CompareNotEqual(Expression memberValue, ConstantExpression constant, bool isCaseSensitive) {
            if ((constant.Value == null)) {
                return LinqExpressionBuilder.CompareNotEqualNull(memberValue);
            }
            memberValue = LinqExpressionBuilder.ConvertToUnderlyingType(memberValue);
            Type type = memberValue.Type;
            Type constantType = constant.Type;
            if ((type == constantType)) {
                Expression result;
                // The null test comes first so OrElse skips ToLower for a null member, which makes
                // a null member count as not equal; a null member against "abc" yields true.
                if (((typeof(string) == constantType) && (isCaseSensitive == false))) {
                    MethodInfo toLowerMethod = typeof(string).GetMethod("ToLower", new Type[0]);
                    var nullConstant = Expression.Constant(null, typeof(string));
                    var memberValueNull = Expression.Equal(memberValue, nullConstant);
                    memberValue = Expression.Call(memberValue, toLowerMethod);
                    var constantToLower = Expression.Call(constant, toLowerMethod);
                    var stringCompare = Expression.NotEqual(memberValue, constantToLower);
                    return Expression.OrElse(memberValueNull, stringCompare);
                }
                else {
                    result = constant;
                }
                return Expression.NotEqual(memberValue, result);
            }
            else {
                if (((type != typeof(object)) 
                            && type.IsAssignableFrom(constantType))) {
                    constant = Expression.Constant(System.Convert.ChangeType(constant.Value, type, null));
                    return LinqExpressionBuilder.CompareNotEqual(memberValue, constant, isCaseSensitive);
                }
                else {
                    if (((type == typeof(object)) 
                                && (constantType != typeof(object)))) {
                        memberValue = Expression.Convert(memberValue, constantType);
                        return LinqExpressionBuilder.CompareNotEqual(memberValue, constant, isCaseSensitive);
                    }
                }
            }
            MethodInfo equalsMethod = type.GetMethod("Equals", new Type[] {
                    constantType});
            if ((equalsMethod != null)) {
                Type argType = equalsMethod.GetParameters()[0].ParameterType;
                if ((constantType != argType)) {
                    constant = Expression.Constant(constant.Value, argType);
                }
                return Expression.Equal(Expression.Call(memberValue, equalsMethod, constant), Expression.Constant(false));
            }
            throw new System.InvalidOperationException("Unable to compare the values.");
        }
        
        private static Expression CompareEqualNull(Expression expression) {
            return Expression.Equal(expression, Expression.Constant(null));
        }
        
        private static Expression CompareNotEqualNull(Expression expression) {
            return Expression.NotEqual(expression, Expression.Constant(null));
        }
        
        /// <summary>
        /// Only reached with member and constant of the same type. Primitive types use the ordering
        /// operators directly, strings go through string.Compare against 0, and other types use
        /// their own operator when defined, otherwise CompareTo against 0.
        /// </summary>
        private static Expression CompareValues(Expression memberValue, ConstantExpression constant, FilterOperator op, bool isCaseSensitive) {
            Type type = memberValue.Type;
            switch (op) {
                case FilterOperator.GreaterThan:
                case FilterOperator.GreaterThanOrEqual:
                case FilterOperator.LessThan:
                case FilterOperator.LessThanOrEqual:
                    // String defines no ordering operators for Expression.GreaterThan and the
                    // like, so for example GreaterThan "m" becomes string.Compare(member, "m") >
                    // 0.
                    if ((typeof(string) == type)) {
                        Expression constant2 = constant;
                        if ((isCaseSensitive == false)) {
                            MethodInfo toLowerMethod = typeof(string).GetMethod("ToLower", new Type[0]);
                            memberValue = Expression.Call(memberValue, toLowerMethod);
                            constant2 = Expression.Call(constant, toLowerMethod);
                        }
                        MethodInfo compareMethod = typeof(string).GetMethod("Compare", new Type[] {
                                type,
                                type});
                        memberValue = Expression.Call(null, compareMethod, memberValue, constant2);
                        constant = Expression.Constant(0, memberValue.Type);
                    }
                    else {
                        if ((type.IsPrimitive == false)) {
                            string methodName;
                            switch (op) {
                                case FilterOperator.GreaterThan:
                                    methodName = "op_GreaterThan";
                                    break;
                                case FilterOperator.GreaterThanOrEqual:
                                    methodName = "op_GreaterThanOrEqual";
                                    break;
                                case FilterOperator.LessThan:
                                    methodName = "op_LessThan";
                                    break;
                                case FilterOperator.LessThanOrEqual:
                                    methodName = "op_LessThanOrEqual";
                                    break;
                                default:
                                    throw new System.InvalidOperationException("Unable to create a comparable expression.");
                            }
                            // When the type defines a public static operator such as op_LessThan,
                            // nothing is rewritten and the Expression factory below binds that
                            // operator itself; IsSpecialName excludes ordinary methods that merely
                            // share the name.
                            MethodInfo operatorMethod = type.GetMethod(methodName, (BindingFlags.Static | BindingFlags.Public));
                            if (((operatorMethod == null) 
                                        || (operatorMethod.IsSpecialName == false))) {
                                // Without such an operator, IComparable types compare through
                                // CompareTo(type) against int 0; if neither exists, the factory
                                // call below throws because no operator is defined.
                                if (typeof(System.IComparable).IsAssignableFrom(type)) {
                                    MethodInfo compareToMethod = type.GetMethod("CompareTo", new Type[] {
                                            type});
                                    if ((compareToMethod != null)) {
                                        Type parameterType = compareToMethod.GetParameters()[0].ParameterType;
                                        if ((type != parameterType)) {
                                            constant = Expression.Constant(constant.Value, parameterType);
                                        }
                                        memberValue = Expression.Call(memberValue, compareToMethod, constant);
                                        constant = Expression.Constant(0, memberValue.Type);
                                    }
                                }
                            }
                        }
                    }
                    switch (op) {
                        case FilterOperator.GreaterThan:
                            return Expression.GreaterThan(memberValue, constant);
                        case FilterOperator.GreaterThanOrEqual:
                            return Expression.GreaterThanOrEqual(memberValue, constant);
                        case FilterOperator.LessThan:
                            return Expression.LessThan(memberValue, constant);
                        case FilterOperator.LessThanOrEqual:
                            return Expression.LessThanOrEqual(memberValue, constant);
                    }
                    break;
                // These operators work only on strings; since the constant has the member's type
                // here, both sides are strings.
                case FilterOperator.Contains:
                case FilterOperator.ContainedIn:
                case FilterOperator.StartsWith:
                case FilterOperator.EndsWith:
                    if ((typeof(string) != type)) {
                        throw new System.InvalidOperationException("An attempt was made to use a filter operator that can only be applied to strings.");
                    }
                    Expression constant3 = constant;
                    if ((isCaseSensitive == false)) {
                        MethodInfo toLowerMethod = typeof(string).GetMethod("ToLower", new Type[0]);
                        memberValue = Expression.Call(memberValue, toLowerMethod);
                        constant3 = Expression.Call(constant, toLowerMethod);
                    }
                    string containsMethodName;
                    switch (op) {
                        case FilterOperator.Contains:
                            containsMethodName = "Contains";
                            break;
                        // ContainedIn swaps the roles so the constant must contain the member; a
                        // member "cde" matches the constant "abcdef".
                        case FilterOperator.ContainedIn:
                            containsMethodName = "Contains";
                            Expression tmpContains = memberValue;
                            memberValue = constant3;
                            constant3 = tmpContains;
                            break;
                        case FilterOperator.StartsWith:
                            containsMethodName = "StartsWith";
                            break;
                        case FilterOperator.EndsWith:
                            containsMethodName = "EndsWith";
                            break;
                        default:
                            throw new System.InvalidOperationException("Unable to create a comparable expression.");
                    }
                    MethodInfo containsMethod = typeof(string).GetMethod(containsMethodName, new Type[] {
                            type});
                    // The string method's bool result is compared with true to form the predicate.
                    return Expression.Equal(Expression.Call(memberValue, containsMethod, constant3), Expression.Constant(true));
            }
            throw new System.InvalidOperationException("Unable to create a comparable expression.");
        }
        
        /// <summary>
        /// Unwraps Nullable&lt;T&gt; first and an enum to its integral base type second, so a
        /// nullable enum member backed by int ends up as int after both steps.
        /// </summary>
        private static Expression ConvertToUnderlyingType(Expression expression) {
            if (DataUtils.IsNullableStruct(expression.Type)) {
                Type underlyingType = Nullable.GetUnderlyingType(expression.Type);
                expression = Expression.Convert(expression, underlyingType);
            }
            if (expression.Type.IsEnum) {
                Type underlyingType = System.Enum.GetUnderlyingType(expression.Type);
                expression = Expression.Convert(expression, underlyingType);
            }
            return expression;
        }
        
        /// <summary>
        /// Every member access uses the caller's delegate with the stored parameter, so that
        /// delegate decides how a name is read from an item.
        /// </summary>
        private Expression GetItemMemberValue(string propertyName) {
            return this.m_getItemMemberValue(this.m_parameter, propertyName);
        }
    }
}

/*
 * Turns a filter expression tree into a LINQ predicate lambda of the form item => bool. The public
 * ToExpression overloads work on typed items whose members are read directly. The internal
 * overload targets RawDataItem objects: it reads each member by name and converts the value to a
 * resolved member type. Both paths end in CreatePredicateExpression, which gives a member getter
 * and a type getter to LinqExpressionBuilder and replaces a constant true or false body with the
 * overridable tautology or contradiction lambda.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using Xceed.Silverlight.Data.Expressions;

namespace Xceed.Silverlight.Data
{
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public class PredicateExpressionBuilder
  {
    #region Private Members

    private readonly FilterExpressionBase m_expression;

    #endregion

    #region Constructors

    public PredicateExpressionBuilder(FilterExpressionBase expression)
    {
      m_expression = expression;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Entry point for callers that only have a runtime Type: it finds the generic
    /// ToExpression&lt;T&gt;() through reflection, closes it over itemType and invokes it on this
    /// instance, giving the same result as calling ToExpression&lt;T&gt;() directly.
    /// </summary>
    public Expression ToExpression(Type itemType)
    {
      MethodInfo genericMethod = PredicateExpressionBuilder.GetTwinGenericMethod(MethodInfo.GetCurrentMethod(), itemType);

      return (Expression)genericMethod.Invoke(this, null);
    }

    public Expression<Func<T, bool>> ToExpression<T>()
    {
      return this.CreatePredicateExpression<T>(m_expression, typeof(T), isRawDataItem: false, getDataMemberType: null);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Used when the whole filter reduces to a constant true; it is virtual so a derived builder
    /// can return a different result, such as null.
    /// </summary>
    protected virtual Expression<Func<T, bool>> CreateTautology<T>()
    {
      ParameterExpression parameter = System.Linq.Expressions.Expression.Parameter(typeof(T), "item");

      // Build "item => true".
      return System.Linq.Expressions.Expression.Lambda<Func<T, bool>>(
                            System.Linq.Expressions.Expression.Constant(true, typeof(bool)),
                            parameter);
    }

    protected virtual Expression<Func<T, bool>> CreateContradiction<T>()
    {
      ParameterExpression parameter = System.Linq.Expressions.Expression.Parameter(typeof(T), "item");

      // Build "item => false".
      return System.Linq.Expressions.Expression.Lambda<Func<T, bool>>(
                            System.Linq.Expressions.Expression.Constant(false, typeof(bool)),
                            parameter); ;
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Raw-data path: the lambda parameter is treated as a RawDataItem, and getDataMemberType, when
    /// given, is consulted before dataItemUnderlyingType to resolve member types.
    /// </summary>
    internal Expression<Func<T, bool>> ToExpression<T>(Type dataItemUnderlyingType, Func<string, Type> getDataMemberType)
    {
      return this.CreatePredicateExpression<T>(m_expression, dataItemUnderlyingType, isRawDataItem: true, getDataMemberType: getDataMemberType);
    }

    #endregion

    #region Private Methods

    private static Expression GetItemMemberValue(ParameterExpression parameter, string memberName)
    {
      return parameter.GetMember(memberName);
    }

    private static Func<ParameterExpression, string, Expression> GetRawDataItemMemberValue(Type underlyingType, Func<string, Type> getDataMemberType)
    {
      // Each member access becomes an Invoke of GetDataMemberValue on the item, whose static
      // result type is object. The member type is looked up first through getDataMemberType, with
      // any exception treated as no answer, and then from underlyingType. The value is converted
      // to that type when it differs, so typed comparisons in the built body are legal.
      return (parameter, memberName) =>
      {
        // If the member name is interned, consider it constant and re-use the same string.
        string memberNameIntern = string.IsInterned(memberName);
        if (memberNameIntern != null)
          memberName = memberNameIntern;

        Expression<Func<object, string, object>> retrieveMemberValueLambda =
          (item, propertyName) => ((RawDataItem)item).GetDataMemberValue(propertyName);
        Expression getMemberValueExpression = System.Linq.Expressions.Expression.Invoke(retrieveMemberValueLambda,
                                                                                        parameter,
                                                                                        System.Linq.Expressions.Expression.Constant(memberName));

        // This is required to push the specified member type.
        // Since we are calling a generic method with a strongly typed parameter, 
        // we need to cast the parameter, otherwise it is used as is and is of type "object".
        // This is very important if using a comparison to make sure that the comparison we 
        // are doing is legal.

        // We assume the memberType is an unmodified type since we did not build it from
        // an expression string.

        Type memberType = null;

        // A throwing getDataMemberType does not abort the build; the lookup falls back to parsing
        // the member name against underlyingType.
        if (getDataMemberType != null)
        {
          try
          {
            memberType = getDataMemberType(memberName);
          }
          catch (Exception)
          {
            memberType = null;
          }
        }
        if (memberType == null)
        {
          PredicateExpressionBuilder.TryGetMemberType(underlyingType, memberName, out memberType);
        }

        // For example, a member resolved as int turns the object-typed call into Convert(call,
        // int); if no type is found, the value stays typed as object.
        if (memberType != null && memberType != getMemberValueExpression.Type)
          getMemberValueExpression = System.Linq.Expressions.Expression.Convert(getMemberValueExpression, memberType);

        return getMemberValueExpression;
      };
    }

    /// <summary>
    /// Exceptions from the string helper are swallowed, so false means elementType is null or the
    /// member path could not be resolved on it.
    /// </summary>
    private static bool TryGetMemberType(Type elementType, string memberName, out Type memberType)
    {
      memberType = null;

      if (elementType == null)
        return false;

      try
      {
        memberType = ComplexStringHelper.GetExpressionTypeFromString(memberName, elementType);
      }
      catch (Exception)
      {
      }

      return (memberType != null);
    }

    /// <summary>
    /// Looks up a public method with the same name as methodInfo whose parameter types are those of
    /// methodInfo minus the last one, then closes it over genericType. Traced from
    /// ToExpression(Type), the single Type parameter is dropped, the type list is empty, and the
    /// match is the parameterless ToExpression&lt;T&gt;().
    /// </summary>
    private static MethodInfo GetTwinGenericMethod(MethodBase methodInfo, Type genericType)
    {
      List<Type> argTypes = new List<Type>();

      ParameterInfo[] parameters = methodInfo.GetParameters();
      for (int i = 0; i < parameters.Length - 1; i++)
      {
        argTypes.Add(parameters[i].ParameterType);
      }

      var genericMethod = typeof(PredicateExpressionBuilder).GetMethod(methodInfo.Name, argTypes.ToArray());
      return genericMethod.MakeGenericMethod(genericType);
    }

    #endregion

    private Expression<Func<T, bool>> CreatePredicateExpression<T>(FilterExpressionBase filterExpression, Type dataItemUnderlyingType,
                                                                    bool isRawDataItem, Func<string, Type> getDataMemberType)
    {
      // The unnamed parameter is the single input shared by every member access in the built body
      // and by the final lambda.
      var parameter = System.Linq.Expressions.Expression.Parameter(typeof(T), null);

      Func<ParameterExpression, string, Expression> memberGetter;
      if (isRawDataItem)
      {
        memberGetter = GetRawDataItemMemberValue(dataItemUnderlyingType, getDataMemberType);
      }
      else
      {
        memberGetter = PredicateExpressionBuilder.GetItemMemberValue;
      }

      // Without getDataMemberType, member types come from parsing the member name against
      // dataItemUnderlyingType.
      Func<string, Type> typeGetter;
      if (getDataMemberType != null)
      {
        typeGetter = getDataMemberType;
      }
      else
      {
        typeGetter = memberName => ComplexStringHelper.GetExpressionTypeFromString(memberName, dataItemUnderlyingType);
      }
      var builder = new LinqExpressionBuilder(filterExpression, parameter, memberGetter, typeGetter);
      var body = builder.GetExpression();

      // This is a reference comparison with the builder's shared constant instances: only a body
      // that is exactly one of those sentinels is replaced by the tautology or contradiction
      // lambda.
      if (body == LinqExpressionBuilder.TrueExpression)
      {
        return CreateTautology<T>();
      }
      if (body == LinqExpressionBuilder.FalseExpression)
      {
        return CreateContradiction<T>();
      }

      // Expression.Lambda infers the delegate type from the parameter and body types, so the cast
      // holds only when the body is bool-typed, giving Func<T, bool>.
      return (Expression<Func<T, bool>>)System.Linq.Expressions.Expression.Lambda(body, parameter);
    }
  }
}

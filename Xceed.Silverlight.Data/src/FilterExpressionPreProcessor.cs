/*
 * Rewrites a filter expression tree into one that takes each member's declared type into account.
 * Values are converted to the member's type. Null and Boolean comparisons become equality tests or
 * collapse into "all items" or "no items" results. Comparisons on nullable members gain explicit
 * null tests, and DateTime tests marked as not time-sensitive become whole-day ranges. Each Visit
 * overload leaves its outcome in m_result, which the And, Or and Not overloads read right after
 * visiting each child so that all/none outcomes propagate upward. GetResult runs the walk and then
 * flattens any remaining expression with FilterExpressionSimplifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  public sealed class FilterExpressionPreProcessor : FilterExpressionVisitor
  {
    /// <summary>
    /// Outcome of the most recent Visit call. Every node visit overwrites it, so a parent must copy
    /// it right after visiting one child and before visiting the next.
    /// </summary>
    private FilterExpressionPreProcessorResult m_result;
    /// <summary>
    /// Maps a member name to its declared type. Most rewrite rules below branch on this type,
    /// including whether it is a nullable struct or nullable at all.
    /// </summary>
    private Func<String, Type> m_getItemMemberType;
    
    /// <summary>
    /// Member types are looked up through the provider's GetElementMemberType for the whole
    /// lifetime of this instance.
    /// </summary>
    public FilterExpressionPreProcessor( FilterExpressionBase expression, DataSourceProvider dataSourceProvider )
      : base( expression )
    {
      if( dataSourceProvider == null )
        throw new ArgumentNullException( "dataSourceProvider" );
      m_getItemMemberType = dataSourceProvider.GetElementMemberType;
    }

    internal FilterExpressionPreProcessor( FilterExpressionBase expression, Func<String, Type> getItemMemberType )
      : base( expression )
    {
      if( getItemMemberType == null )
        throw new ArgumentNullException( "getItemMemberType" );
      m_getItemMemberType = getItemMemberType;
    }
    
    /// <summary>
    /// The result is simplified only when it still holds an expression (TargetSome); TargetAll and
    /// TargetNone results are returned as they are.
    /// </summary>
    public FilterExpressionPreProcessorResult GetResult()
    {
      Visit();

      if( ( m_result != null ) && ( m_result.Target == PreProcessResult.TargetSome ) )
      {
        // Get the result and simplify it

        var resultExpression = m_result.Expression;
        if( resultExpression != null )
        {
          // Expansion wraps single tests in two-child And/Or nodes. For example, x > 5 on a
          // nullable member becomes And(x != null, x > 5), and the simplifier can merge such nodes
          // into an enclosing And.
          var simplifier = new FilterExpressionSimplifier( resultExpression );
          resultExpression = simplifier.GetResult();
          m_result = new FilterExpressionPreProcessorResult( resultExpression );
        }
      }

      return m_result;
    }

    /// <summary>
    /// Clears the previous walk's outcome before base.Initialize, so a repeated GetResult does not
    /// start from stale state.
    /// </summary>
    protected override void Initialize()
    {
      m_result = null;

      base.Initialize();
    }

    /// <summary>
    /// Converts the value to the member's type and rebuilds the node only if the conversion
    /// produced a new value. It then either replaces a DateTime test that is not time-sensitive by
    /// a day-range expression and visits that, or expands the node. A null value skips conversion
    /// and goes straight to Expand, which handles null.
    /// </summary>
    protected internal override void Visit( FilterExpression expression )
    {
      var memberValue = expression.Value;

      if( memberValue != null )
      {
        var memberType = this.GetItemMemberType( expression.MemberName );
        Type valueType;
        // For example, the string "5" tested against an Int32 member becomes the Int32 5; if the
        // conversion throws, the original value is kept.
        memberValue = FilterExpressionPreProcessor.GetConvertedValue( memberValue, memberType, out valueType );

        // The node is cloned only when the value reference changed, so an unconverted node stays
        // the same instance. The And, Or and Not parents rely on that identity to detect an
        // unchanged child.
        var result = FilterExpressionPreProcessor.GetResult( expression, expression.FilterOperator, memberValue );
        expression = (FilterExpression)result.Expression;

        // When at this point, the valueType will be a value type or a reference type and not null 
        // (contrary to the type returned by GetItemMemberType which can be null and can be a nullable type). 
        if( typeof( DateTime ).IsAssignableFrom( memberValue.GetType() ) )
        {
          // A null IsTimeSensitive counts as time-sensitive; only an explicit false takes the
          // day-range path.
          if( !expression.IsTimeSensitive.GetValueOrDefault( true ) )
          {
            var expression2 = FilterExpressionPreProcessor.TransformTimeInsensitiveFilterExpression( expression );
            // The replacement is visited rather than expanded directly, so its And/Or parts go
            // through the same per-node processing and results.
            this.Visit( expression2 );
            return;
          }
        }
      }
      
      m_result = this.Expand( expression );
    }
    
    /// <summary>
    /// A child that matches nothing makes the whole And match nothing, so the loop returns early
    /// with TargetNone left in m_result. Children that became TargetAll carry no expression and are
    /// dropped, since they restrict nothing.
    /// </summary>
    protected internal override void Visit( AndFilterExpression expression )
    {
      var newChildExpressions = new List<FilterExpressionBase>();
      
      foreach( var childExpression in expression.ChildExpressions )
      {
        this.Visit( childExpression );
        var result = m_result;
        
        if( result.Target == PreProcessResult.TargetNone )
          return;
        
        if( result.Expression != null )
          newChildExpressions.Add( result.Expression );
      }

      // When the surviving children are the same instances in the same order, the original node is
      // reused. When none survive, every child was TargetAll, so the And matches all items.
      var childExpressionCount = newChildExpressions.Count;
      // None of the child expression changed
      if( ( expression.ChildExpressions.Count == childExpressionCount ) && expression.ChildExpressions.SequenceEqual( newChildExpressions ) )
      {
        m_result = new FilterExpressionPreProcessorResult( expression );
      }
      else if( childExpressionCount == 0 )
      {
        m_result = FilterExpressionPreProcessorResult.TargetAll;
      }
      else if( childExpressionCount == 1 )
      {
        // A single surviving child replaces the And node itself.
        var newChildExpression = newChildExpressions[ 0 ];
        m_result = new FilterExpressionPreProcessorResult( newChildExpression );
      }
      else
      {
        var newExpression = new AndFilterExpression( newChildExpressions );
        m_result = new FilterExpressionPreProcessorResult( newExpression );
      }
    }

    /// <summary>
    /// Mirror of the And case: a TargetAll child makes the whole Or match everything and returns at
    /// once. TargetNone children are dropped, and if none are left the Or matches nothing.
    /// </summary>
    protected internal override void Visit( OrFilterExpression expression )
    {
      var newChildExpressions = new List<FilterExpressionBase>();
      
      foreach( var childExpression in expression.ChildExpressions )
      {
        this.Visit( childExpression );
        var result = m_result;
        
        if( result.Target == PreProcessResult.TargetAll )
          return;
        
        if( result.Expression != null )
          newChildExpressions.Add( result.Expression );
      }

      var childExpressionCount = newChildExpressions.Count;
      // None of the child expression changed
      if( ( expression.ChildExpressions.Count == childExpressionCount ) && expression.ChildExpressions.SequenceEqual( newChildExpressions ) )
      {
        m_result = new FilterExpressionPreProcessorResult( expression );
      }
      else if( childExpressionCount == 0 )
      {
        m_result = FilterExpressionPreProcessorResult.TargetNone;
      }
      else if( childExpressionCount == 1 )
      {
        var newChildExpression = newChildExpressions[ 0 ];
        m_result = new FilterExpressionPreProcessorResult( newChildExpression );
      }
      else
      {
        var newExpression = new OrFilterExpression( newChildExpressions );
        m_result = new FilterExpressionPreProcessorResult( newExpression );
      }
    }

    /// <summary>
    /// A child that became TargetAll or TargetNone has a null expression. In that case m_result
    /// takes the inverse of the child's target.
    /// </summary>
    protected internal override void Visit( NotFilterExpression expression )
    {
      this.Visit( expression.ChildExpression );
      var result = m_result;
      var resultExpression = result.Expression;
      
      // An unchanged child keeps the original Not node instead of allocating a new one.
      if( resultExpression == expression.ChildExpression )
      {
        m_result = new FilterExpressionPreProcessorResult( expression );
        return;
      }
      
      if( resultExpression != null )
      {
        var newResult = new NotFilterExpression( resultExpression );
        m_result = new FilterExpressionPreProcessorResult( newResult );
      }
      else if( result.Target == PreProcessResult.TargetAll )
      {
        m_result = FilterExpressionPreProcessorResult.TargetNone;
      }
      else if( result.Target == PreProcessResult.TargetNone )
      {
        m_result = FilterExpressionPreProcessorResult.TargetAll;
      }
    }
    
    /// <summary>
    /// The target type is the member's type, or the value's own type when the lookup gives null,
    /// with Nullable&lt;T&gt; unwrapped to T. Conversion is skipped when the target is Object or
    /// the value is already assignable. For example, Int32 3 for a Nullable&lt;Double&gt; member
    /// targets Double and yields 3.0. valueType reports the type actually used, and a null value is
    /// returned as null with Object.
    /// </summary>
    private static Object GetConvertedValue( Object value, Type targetType, out Type valueType )
    {
      if( value != null )
      {
        valueType = targetType ?? value.GetType();
        if( DataUtils.IsNullableStruct( valueType ) )
          valueType = Nullable.GetUnderlyingType( valueType );
        
        if( valueType != typeof( Object ) )
        {
          var sourceType = value.GetType();
          
          if( !valueType.IsAssignableFrom( sourceType ) )
          {
            try
            {
              // With a null format provider, Convert.ChangeType uses the current culture's
              // formatting for string conversions.
              value = Convert.ChangeType( value, valueType, null );
            }
            catch( Exception )
            {
              // Keep value and set valueType to value.GetType() so that the filter expression can be expanded
              // according to value instead of a value of a different type
              valueType = sourceType;
            }
          }
        }
      }
      else
      {
        valueType = typeof( Object );
      }
      
      return value;
    }
    
    /// <summary>
    /// Truncates the value to midnight of its day D and rewrites the test so whole days compare.
    /// Equal becomes D &lt;= x &lt; D+1 day; NotEqual becomes x &lt; D or x &gt;= D+1 day;
    /// GreaterThan becomes x &gt;= D+1 day; LessThanOrEqual becomes x &lt; D+1 day. Every other
    /// operator keeps its operator with the midnight value.
    /// </summary>
    private static FilterExpressionBase TransformTimeInsensitiveFilterExpression( FilterExpression expression )
    {
      // The caller has already checked that the converted value is a DateTime, so this cast holds.
      var value = (DateTime)expression.Value;
      value = new DateTime( value.Year, value.Month, value.Day );

      var memberName = expression.MemberName;
      switch( expression.FilterOperator )
      {
        case FilterOperator.Equal:
          return new AndFilterExpression( new FilterExpressionBase[] {
                      new FilterExpression( memberName, FilterOperator.GreaterThanOrEqual, value, true ),
                      new FilterExpression( memberName, FilterOperator.LessThan, value.AddDays( 1 ), true ) } );
        case FilterOperator.NotEqual:
          return new OrFilterExpression( new FilterExpressionBase[] {
                      new FilterExpression( memberName, FilterOperator.LessThan, value, true ),
                      new FilterExpression( memberName, FilterOperator.GreaterThanOrEqual, value.AddDays( 1 ), true ) } );
        case FilterOperator.GreaterThan:
          return new FilterExpression( memberName, FilterOperator.GreaterThanOrEqual, value.AddDays( 1 ), true );
        case FilterOperator.LessThanOrEqual:
          return new FilterExpression( memberName, FilterOperator.LessThan, value.AddDays( 1 ), true );
        default:
          return new FilterExpression( memberName, expression.FilterOperator, value, true );
      }
    }
    
    /// <summary>
    /// The operator is compared by value, but the value only by reference (Object !=), so a freshly
    /// converted value always produces a clone. The original node is never mutated.
    /// </summary>
    private static FilterExpressionPreProcessorResult GetResult( FilterExpression expression, FilterOperator filterOperator, Object value )
    {
      var newExpression = expression;
      
      if( ( expression.FilterOperator != filterOperator ) || ( expression.Value != value ) )
      {
        newExpression = (FilterExpression)expression.Clone();
        newExpression.FilterOperator = filterOperator;
        newExpression.Value = value;
      }
      
      return new FilterExpressionPreProcessorResult( newExpression );
    }
    
    /// <summary>
    /// Boolean is tested before IComparable because Boolean also implements IComparable and needs
    /// its own ordering rules. Values that are not comparable support only Equal and NotEqual;
    /// anything else throws.
    /// </summary>
    private FilterExpressionPreProcessorResult Expand( FilterExpression expression )
    {
      var value = expression.Value;
      if( value == null )
        return this.HandleNullValue( expression );

      var type = value.GetType();

      if( typeof( Boolean ).IsAssignableFrom( type ) )
        return this.HandleBooleanValue( expression );

      if( typeof( IComparable ).IsAssignableFrom( type ) )
        return this.HandleComparableValue( expression );

      if( ( expression.FilterOperator == FilterOperator.Equal ) || ( expression.FilterOperator == FilterOperator.NotEqual ) )
        return this.HandleEquatableValue( expression );

      throw new InvalidOperationException( "An attempt was made to use an unsupported filter expression." );
    }

    /// <summary>
    /// Null is treated as smaller than every value. Equal and LessThanOrEqual null match only null
    /// items, so they match nothing when the member type is not nullable; NotEqual and GreaterThan
    /// are the reverse. x &gt;= null matches everything, x &lt; null and the string operators
    /// against null match nothing.
    /// </summary>
    private FilterExpressionPreProcessorResult HandleNullValue( FilterExpression expression )
    {
      switch( expression.FilterOperator )
      {
        case FilterOperator.Equal:
        case FilterOperator.LessThanOrEqual:
          {
            var type = this.GetItemMemberType( expression.MemberName );
            if( DataUtils.IsNullableType( type ) )
              return CompareEqualNull( expression );
            
            return FilterExpressionPreProcessorResult.TargetNone;
          }
        case FilterOperator.NotEqual:
        case FilterOperator.GreaterThan:
          {
            var type = this.GetItemMemberType( expression.MemberName );
            if( DataUtils.IsNullableType( type ) )
              return CompareNotEqualNull( expression );
            
            return FilterExpressionPreProcessorResult.TargetAll;
          }
        case FilterOperator.GreaterThanOrEqual:
          return FilterExpressionPreProcessorResult.TargetAll;
        case FilterOperator.LessThan:
          return FilterExpressionPreProcessorResult.TargetNone;
        case FilterOperator.StartsWith:
        case FilterOperator.EndsWith:
        case FilterOperator.Contains:
        case FilterOperator.ContainedIn:
          return FilterExpressionPreProcessorResult.TargetNone;
        default:
          throw new InvalidOperationException( "An attempt was made to use an unsupported filter expression." );
      }
    }

    /// <summary>
    /// Orders null &lt; false &lt; true. For example, x &gt; false keeps only true, x &gt;= false
    /// keeps every non-null item, and x &lt; true becomes x != true. x &lt; false matches only
    /// null, and x &lt;= true matches all items.
    /// </summary>
    private FilterExpressionPreProcessorResult HandleBooleanValue( FilterExpression expression )
    {
      var value = (Boolean)expression.Value;

      switch( expression.FilterOperator )
      {
        case FilterOperator.Equal:
          return CompareEqual( expression, value );
        case FilterOperator.NotEqual:
          return CompareNotEqual( expression, value );
        case FilterOperator.GreaterThan:
          {
            if( value )
              return FilterExpressionPreProcessorResult.TargetNone;
            else
              return CompareEqual( expression, true );
          }
        case FilterOperator.GreaterThanOrEqual:
          {
            if( value )
            {
              return CompareEqual( expression, true );
            }
            else
            {
              var type = this.GetItemMemberType( expression.MemberName );
              if( DataUtils.IsNullableType( type ) )
                return CompareNotEqualNull( expression );

              return FilterExpressionPreProcessorResult.TargetAll;
            }
          }
        case FilterOperator.LessThan:
          {
            if( value )
            {
              return CompareNotEqual( expression, true );
            }
            else
            {
              var type = this.GetItemMemberType( expression.MemberName );
              if( DataUtils.IsNullableType( type ) )
                return CompareEqualNull( expression );
              
              return FilterExpressionPreProcessorResult.TargetNone;
            }
          }
        case FilterOperator.LessThanOrEqual:
          {
            if( value )
              return FilterExpressionPreProcessorResult.TargetAll;
            else
              return CompareNotEqual( expression, true );
          }
        default:
          throw new InvalidOperationException( "An attempt was made to use an unsupported filter expression." );
      }
    }

    /// <summary>
    /// Equal and NotEqual go through the null-aware helpers; every other operator is left to
    /// Compare.
    /// </summary>
    private FilterExpressionPreProcessorResult HandleComparableValue( FilterExpression expression )
    {
      switch( expression.FilterOperator )
      {
        case FilterOperator.Equal:
          return CompareEqual( expression, expression.Value );
        case FilterOperator.NotEqual:
          return CompareNotEqual( expression, expression.Value );
        default:
          return Compare( expression );
      }
    }
    
    private FilterExpressionPreProcessorResult HandleEquatableValue( FilterExpression expression )
    {
      switch( expression.FilterOperator )
      {
        case FilterOperator.Equal:
          return CompareEqual( expression, expression.Value );
        case FilterOperator.NotEqual:
          return CompareNotEqual( expression, expression.Value );
        default:
          throw new InvalidOperationException( "An attempt was made to use an unsupported filter expression." );
      }
    }
    
    private FilterExpressionPreProcessorResult CompareEqualNull( FilterExpression expression )
    {
      return FilterExpressionPreProcessor.GetResult( expression, FilterOperator.Equal, null );
    }
    
    private FilterExpressionPreProcessorResult CompareNotEqualNull( FilterExpression expression )
    {
      return FilterExpressionPreProcessor.GetResult( expression, FilterOperator.NotEqual, null );
    }
    
    /// <summary>
    /// For example, on an Int32? member, x == 5 becomes And(x != null, x == 5); a null value
    /// becomes a plain x == null test.
    /// </summary>
    private FilterExpressionPreProcessorResult CompareEqual( FilterExpression expression, Object value )
    {
      if( value == null )
        return this.CompareEqualNull( expression );

      var mainResult = FilterExpressionPreProcessor.GetResult( expression, FilterOperator.Equal, value );
      
      var type = this.GetItemMemberType( expression.MemberName );
      
      // If target type is a nullable struct, do not include null in the result
      if( !DataUtils.IsNullableStruct( type ) )
        return mainResult;
      
      var result = this.CompareNotEqualNull( expression );
      var newExpression = new AndFilterExpression( new FilterExpressionBase[] { result.Expression, mainResult.Expression } );
      
      return new FilterExpressionPreProcessorResult( newExpression );
    }
    
    /// <summary>
    /// For example, on an Int32? member, x != 5 becomes Or(x == null, x != 5), so null items count
    /// as different from 5.
    /// </summary>
    private FilterExpressionPreProcessorResult CompareNotEqual( FilterExpression expression, Object value )
    {
      if( value == null )
        return this.CompareNotEqualNull( expression );

      var mainResult = FilterExpressionPreProcessor.GetResult( expression, FilterOperator.NotEqual, value );
      
      var type = this.GetItemMemberType( expression.MemberName );
      
      // If target type is a nullable struct, include null in the result
      if( !DataUtils.IsNullableStruct( type ) )
        return mainResult;
      
      var result = this.CompareEqualNull( expression );
      var newExpression = new OrFilterExpression( new FilterExpressionBase[] { result.Expression, mainResult.Expression } );
      
      return new FilterExpressionPreProcessorResult( newExpression );
    }
    
    /// <summary>
    /// Consistent with null being the smallest value, on a nullable member &gt; and &gt;= gain an x
    /// != null requirement, and &lt; and &lt;= gain an x == null alternative. String operators on a
    /// String member gain x != null. Other cases return the node unchanged.
    /// </summary>
    private FilterExpressionPreProcessorResult Compare( FilterExpression expression )
    {
      FilterExpressionBase newExpression = expression;
      
      var type = this.GetItemMemberType( expression.MemberName );
      if( DataUtils.IsNullableType( type ) )
      {
        switch( expression.FilterOperator )
        {
          case FilterOperator.GreaterThan:
          case FilterOperator.GreaterThanOrEqual:
            {
              var result = this.CompareNotEqualNull( expression );
              newExpression = new AndFilterExpression( new FilterExpressionBase[] { result.Expression, newExpression } );
            }
            break;
          case FilterOperator.LessThan:
          case FilterOperator.LessThanOrEqual:
            {
              var result = this.CompareEqualNull( expression );
              newExpression = new OrFilterExpression( new FilterExpressionBase[] { result.Expression, newExpression } );
            }
            break;
          case FilterOperator.StartsWith:
          case FilterOperator.EndsWith:
          case FilterOperator.Contains:
          case FilterOperator.ContainedIn:
            if( typeof( String ) == type )
            {
              var result = this.CompareNotEqualNull( expression );
              newExpression = new AndFilterExpression( new FilterExpressionBase[] { result.Expression, newExpression } );
            }
            break;
          default:
            break;
        }
      }      
      
      return new FilterExpressionPreProcessorResult( newExpression );
    }
    
    private Type GetItemMemberType( String propertyName )
    {
      return m_getItemMemberType( propertyName );
    }
  }
}

/*
 * Combines an optional predicate with an optional filter expression and requires at least one of
 * them. Only the expression is public; the predicate is reachable only inside the assembly.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Filter = {DebuggerDisplayString}" )]
  public sealed class FilterRequest
  {
    private FilterExpressionBase m_filterExpression;
    private Predicate<Object> m_filter;

    internal FilterRequest( Predicate<Object> predicate )
      : this( predicate, null )
    {
    }
    
    internal FilterRequest( FilterExpressionBase expression )
      : this( null, expression )
    {
    }
    
    internal FilterRequest( Predicate<Object> predicate, FilterExpressionBase expression )
    {
      // A request with neither a predicate nor an expression would filter nothing, so it is
      // rejected.
      if( ( predicate == null ) && ( expression == null ) )
        throw new ArgumentException( "At least one filter must be specified." );
      
      m_filter = predicate;
      m_filterExpression = expression;
    }

    public FilterExpressionBase Expression
    {
      get { return m_filterExpression; }
    }

    internal Predicate<Object> Filter
    {
      get { return m_filter; }
    }

    private String DebuggerDisplayString
    {
      get
      {
        var stringBuilder = new StringBuilder();
        // With both filters present this yields "{Predicate} And " followed by the expression's
        // own debugger string.
        if( m_filter != null )
          stringBuilder.Append( "{Predicate}" );

        if( m_filterExpression != null )
        {
          if( stringBuilder.Length != 0 )
            stringBuilder.Append( " And " );

          stringBuilder.Append( m_filterExpression.DebuggerDisplayString );
        }

        return stringBuilder.ToString();
      }
    }
  }
}

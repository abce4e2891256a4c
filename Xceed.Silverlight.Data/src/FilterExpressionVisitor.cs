/*
 * A base for visitors over a filter expression tree, using double dispatch. Visit() calls
 * Initialize, takes the root from GetFirstExpression (by default the expression given to the
 * constructor), and passes it to Visit(FilterExpressionBase). That method calls Accept, so the
 * node calls back into the typed Visit overload for its own kind.
 */
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  public abstract class FilterExpressionVisitor
  {
    protected FilterExpressionVisitor()
    {
    }

    protected FilterExpressionVisitor( FilterExpressionBase expression )
    {
      m_expression = expression;
    }

    [DebuggerStepThrough]
    protected void Visit()
    {
      this.Initialize();

      var expression = this.GetFirstExpression();

      this.Visit( expression );
    }

    protected internal abstract void Visit( FilterExpression expression );

    protected internal abstract void Visit( AndFilterExpression expression );

    protected internal abstract void Visit( OrFilterExpression expression );

    protected internal abstract void Visit( NotFilterExpression expression );

    protected virtual void Initialize()
    {
    }

    protected virtual FilterExpressionBase GetFirstExpression()
    {
      return m_expression;
    }

    [DebuggerStepThrough]
    protected void Visit( FilterExpressionBase expression )
    {
      // A null root is skipped silently. A visitor built with the parameterless constructor that
      // does not override GetFirstExpression therefore visits nothing.
      if( expression != null )
      {
        expression.Accept( this );
      }
    }

    private FilterExpressionBase m_expression;
  }
}

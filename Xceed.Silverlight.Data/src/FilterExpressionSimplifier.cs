/*
 * Flattens and removes duplicates from an And/Or tree. Children of the same operator kind are
 * merged into their parent, repeated children are dropped, single-child operators are replaced by
 * their child, and double negations are removed. Each Visit stores its output in m_result, which
 * the parent reads right after visiting a child. Unchanged nodes are passed back as the same
 * instance, so parents can tell nothing was rewritten. GetResult runs the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal sealed class FilterExpressionSimplifier : FilterExpressionVisitor
  {
    /// <summary>
    /// Output of the most recent Visit; overwritten on each node visit.
    /// </summary>
    private FilterExpressionBase m_result;
    
    internal FilterExpressionSimplifier( FilterExpressionBase expression )
      : base( expression )
    {
    }

    protected override void Initialize()
    {
      m_result = null;
    }

    protected internal override void Visit( FilterExpression expression )
    {
      m_result = expression;
    }

    protected internal override void Visit( AndFilterExpression expression )
    {
      ICollection<FilterExpressionBase> newChildExpressions;
      if( !this.TryGetNewChildExpressions( expression, out newChildExpressions ) )
      {
        m_result = expression;
      }
      else if( newChildExpressions.Count >= 2 )
      {
        m_result = new AndFilterExpression( newChildExpressions );
      }
      else
      {
        // After merging and removing duplicates, only one child may remain; for example, And(a, a)
        // becomes a.
        m_result = newChildExpressions.Single();
      }
    }

    protected internal override void Visit( OrFilterExpression expression )
    {
      ICollection<FilterExpressionBase> newChildExpressions;
      if( !this.TryGetNewChildExpressions( expression, out newChildExpressions ) )
      {
        m_result = expression;
      }
      else if( newChildExpressions.Count >= 2 )
      {
        m_result = new OrFilterExpression( newChildExpressions );
      }
      else
      {
        m_result = newChildExpressions.Single();
      }
    }

    protected internal override void Visit( NotFilterExpression expression )
    {
      // Give double NOT filter expressions a chance to be minimized
      var doubleNotChild = expression.ChildExpression as NotFilterExpression;
      // Not(Not(x)) is replaced by the simplified x itself.
      if( doubleNotChild != null )
      {
        base.Visit( doubleNotChild.ChildExpression );
        return;
      }
      
      base.Visit( expression.ChildExpression );
      if( m_result == expression.ChildExpression )
      {
        m_result = expression;
        return;
      }

      m_result = new NotFilterExpression( m_result );
    }

    internal FilterExpressionBase GetResult()
    {
      this.Visit();

      return m_result;
    }

    /// <summary>
    /// Visits each child in order. A simplified child of exactly the same operator type has its own
    /// children spliced into the parent's list; for example, And(a, And(b, a)) yields a, b.
    /// List.Contains uses the expressions' default equality to skip duplicates. Returns false, with
    /// the original children, when nothing changed.
    /// </summary>
    private Boolean TryGetNewChildExpressions( FilterExpressionOperator expression, out ICollection<FilterExpressionBase> childExpressions )
    {
      var type = expression.GetType();

      var newChildExpressions = new List<FilterExpressionBase>( expression.ChildExpressions.Count );
      bool hasChanged = false;

      foreach( var childExpression in expression.ChildExpressions )
      {
        this.Visit( childExpression );
        var newExpression = m_result;

        // The exact runtime types are compared, so an Or inside an And is never merged.
        if( type == newExpression.GetType() )
        {
          var operatorExpression = ( (FilterExpressionOperator)newExpression );

          // Add child expressions
          foreach( var newChildExpression in operatorExpression.ChildExpressions )
          {
            if( !newChildExpressions.Contains( newChildExpression ) )
            {
              newChildExpressions.Add( newChildExpression );
            }
          }

          // Type has changed
          hasChanged = true;
        }
        else if( !newChildExpressions.Contains( newExpression ) )
        {
          newChildExpressions.Add( newExpression );
          hasChanged |= newExpression != childExpression;
        }
        else
        {
          // Duplicate value -> hasChanged = true;
          hasChanged = true;
        }
      }

      if( hasChanged )
      {
        childExpressions = newChildExpressions;
      }
      else
      {
        childExpressions = expression.ChildExpressions;
      }

      return hasChanged;
    }
  }
}

/*
 * Base for logical operators that combine child filter expressions. Children arrive through the
 * constructors or Add and are kept in a FilterExpressionCollection that receives this operator as
 * its owner. Equality compares the runtime type first and then the children in order. Freezing
 * requires at least two children, freezes each child, then the operator itself, so children must
 * be added before Freeze is called.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Markup;

namespace Xceed.Silverlight.Data
{
  [ContentProperty("ChildExpressions")]
  [DebuggerDisplay("FilterBy = {DebuggerDisplayString}")]
  public abstract class FilterExpressionOperator : FilterExpressionBase
  {
    #region Private Members

    private FilterExpressionCollection m_childExpressions;

    #endregion

    #region Constructors

    internal FilterExpressionOperator(params FilterExpressionBase[] expressions)
      : this((IEnumerable<FilterExpressionBase>)expressions)
    {
    }

    /// <summary>
    /// Unlike Add, this loop does not itself skip null or already-present expressions or check
    /// IsFrozen; it hands each one to InternalAdd.
    /// </summary>
    internal FilterExpressionOperator(IEnumerable<FilterExpressionBase> expressions)
      : this()
    {
      if (expressions != null)
      {
        foreach (var expression in expressions)
        {
          m_childExpressions.InternalAdd(expression);
        }
      }
    }

    internal FilterExpressionOperator()
    {
      m_childExpressions = new FilterExpressionCollection(this);
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the collection of child expressions.
    /// </summary>
    public FilterExpressionCollection ChildExpressions
    {
      get
      {
        return m_childExpressions;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The hash depends only on the runtime type, so it stays the same while children are added;
    /// Equals uses it to reject an operator of a different type.
    /// </summary>
    public override int GetHashCode()
    {
      return this.GetType().GetHashCode();
    }

    public override bool Equals(object obj)
    {
      if (object.ReferenceEquals(this, obj))
        return true;

      FilterExpressionOperator other = obj as FilterExpressionOperator;
      if (other == null)
        return false;

      if (other.GetHashCode() != this.GetHashCode())
        return false;

      if (other.ChildExpressions.Count != this.ChildExpressions.Count)
        return false;

      // Order matters: an operator with children (a, b) is not equal to one with children (b, a).
      return this.ChildExpressions.SequenceEqual(other.ChildExpressions);
    }

    /// <summary>
    /// Adds the specified expression to the FilterExpressionOperator's children
    /// </summary>
    /// <param name="expression">Child expression to add.</param>
    /// <exception cref="System.InvalidOperationException">Thrown when the FilterExpressionOperator is frozen.</exception>
    public void Add(FilterExpressionBase expression)
    {
      if (this.IsFrozen)
        throw new System.InvalidOperationException("An attempt was made to modify a FilterExpressionOperator that has been frozen");

      // A null or duplicate child is ignored without an exception.
      if ((expression != null) && (m_childExpressions.Contains(expression) == false))
      {
        m_childExpressions.InternalAdd(expression);
      }
    }

    #endregion

    #region FilterExpressionBase Overrides

    internal override void FreezeOverride()
    {
      // An operator with zero or one child fails here, so a filter built with fewer than two
      // children cannot be frozen or used.
      if (m_childExpressions.Count < 2)
        throw new System.InvalidOperationException(this.GetType().Name + " requires at least two child expressions to be valid.");

      foreach (var expression in m_childExpressions)
      {
        expression.Freeze();
      }

      base.FreezeOverride();
    }
    #endregion
  }
}

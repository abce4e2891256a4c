using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Represents an AND operator.
  /// <para>At least two child expressions must be added before the filter can be used to filter a data source.</para>
  /// </summary>
  [DebuggerDisplay("FilterBy = {DebuggerDisplayString}")]
  public sealed class AndFilterExpression : FilterExpressionOperator
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AndFilterExpression"/> class.
    /// </summary>
    /// <param name="expressions">Expressions to add to this and.</param>
    public AndFilterExpression(params FilterExpressionBase[] expressions)
      : base(expressions)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AndFilterExpression"/> class.
    /// </summary>
    /// <param name="expressions">Expressions to add to this and.</param>
    public AndFilterExpression(System.Collections.Generic.IEnumerable<FilterExpressionBase> expressions)
      : base(expressions)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AndFilterExpression"/> class.
    /// </summary>
    public AndFilterExpression()
    {
    }
    #endregion

    #region FilterExpressionBase Overrides

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      // Casting to AndFilterExpression makes any other operator type compare as null and therefore
      // unequal.
      return base.Equals(obj as AndFilterExpression);
    }


    /// <summary>
    /// Deep copy: each child is cloned, so the clone shares no expression objects with this one.
    /// </summary>
    internal override FilterExpressionBase Clone()
    {
      var childExpressions = this.ChildExpressions;
      int expressionCount = childExpressions.Count;

      var expressionsClone = new FilterExpressionBase[expressionCount];

      for (int i = 0; i < expressionCount; i++)
      {
        expressionsClone[i] = childExpressions[i].Clone();
      }

      return new AndFilterExpression(expressionsClone);
    }

    [DebuggerStepThrough]
    internal override void Accept(FilterExpressionVisitor visitor)
    {
      if (visitor != null)
      {
        visitor.Visit(this);
      }
    }

    #endregion
  }
}

/*
 * Negates one child filter, which the constructor sets or, for XAML, ChildExpression sets later;
 * freezing locks the node and cascades to the child, and equality, hashing and cloning all defer
 * to the child.
 */
using System;
using System.Diagnostics;
using System.Windows.Markup;

namespace Xceed.Silverlight.Data
{
  [ContentProperty( "ChildExpression" )]
  [DebuggerDisplay( "FilterBy = {DebuggerDisplayString}" )]
  public sealed class NotFilterExpression : FilterExpressionBase
  {
    #region Constructors

    public NotFilterExpression( FilterExpressionBase expression )
    {
      if( expression == null )
        throw new ArgumentNullException( "expression" );

      m_childExpression = expression;
    }

    //Specific constructor for XAML.
    public NotFilterExpression()
    {
    }

    #endregion

    #region Public Properties

    public FilterExpressionBase ChildExpression
    {
      get
      {
        return m_childExpression;
      }
      set
      {
        // Once frozen, the child cannot be replaced; the setter itself still accepts null.
        if( this.IsFrozen )
          throw new InvalidOperationException( "An attempt was made to modify the value while the NotFilterExpression is frozen." );

        if( value != m_childExpression )
          m_childExpression = value;
      }
    }

    #endregion

    #region Public Methods

    public override int GetHashCode()
    {
      // A null child, as left by the XAML constructor, hashes to 0.
      if( m_childExpression == null )
        return 0;

      return m_childExpression.GetHashCode();
    }

    public override bool Equals( object obj )
    {
      if( object.ReferenceEquals( this, obj ) )
        return true;

      NotFilterExpression expression = obj as NotFilterExpression;
      if( expression == null )
        return false;

      //Avoids simple comparing of two objects.
      if( expression.GetHashCode() != this.GetHashCode() )
        return false;

      // object.Equals covers a null child on either side.
      return object.Equals( expression.ChildExpression, this.ChildExpression );
    }

    #endregion

    #region Internal Methods

    internal override FilterExpressionBase Clone()
    {
      // The node is rebuilt through the constructor that rejects null, so a missing child is
      // reported here instead.
      if( m_childExpression == null )
        throw new InvalidOperationException( "An attempt was made to clone a filter expression that does not have a child expression." );

      FilterExpressionBase childExpression = m_childExpression.Clone();
      return new NotFilterExpression( childExpression );
    }

    [DebuggerStepThrough()]
    internal override void Accept( FilterExpressionVisitor visitor )
    {
      // A null visitor is ignored.
      if( visitor != null )
        (visitor).Visit( this );
    }

    #endregion

    #region Protected Methods

    internal override void FreezeOverride()
    {
      // Freezing needs a child because the freeze cascades into it.
      if( m_childExpression == null )
        throw new InvalidOperationException( "An attempt was made to freeze a filter expression that does not have a child expression." );

      m_childExpression.Freeze();

      base.FreezeOverride();
    }

    #endregion

    #region Data

    private FilterExpressionBase m_childExpression;

    #endregion
  }
}

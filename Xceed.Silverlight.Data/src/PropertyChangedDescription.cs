using System;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Represents the description of a property change.
  /// </summary>
  public sealed class PropertyChangedDescription
  {
    /// <summary>
    /// A private type means no caller-supplied value can equal this sentinel, so comparing by
    /// reference tells "old value unknown" apart from a real old value, including null.
    /// </summary>
    public readonly static object UnsetValue = new NoValue();

    #region Constructors

    /// <summary>
    /// Initializes an instance of the <see cref="PropertyChangedDescription"/> class that represents a property change with no known old value.
    /// </summary>
    /// <param name="propertyName">The name of the property that has changed.</param>
    /// <remarks>This constructor should never be used by the code implementing the Xceed Data Framework. It has been provided
    /// for the use of any other code that needs to raise property change events to communicate with the framework.</remarks>
    /// <exception cref="T:System.ArgumentNullException">
    /// <para><paramref name="propertyName"/> is <see langword="null" />.</para>
    /// </exception>
    public PropertyChangedDescription( string propertyName ) : this( propertyName, UnsetValue )
    {
    }

    /// <summary>
    /// Initializes an instance of the <see cref="PropertyChangedDescription"/> class.
    /// </summary>
    /// <param name="propertyName">The name of the property that has changed.</param>
    /// <param name="oldValue">The old value of the property that has changed, or the value <see cref="PropertyChangedDescription.UnsetValue"/>
    /// indicating that the caller does not know the old value.</param>
    /// <remarks>This constructor should never be used by the code implementing the Xceed Data Framework. It has been provided
    /// for the use of any other code that needs to raise property change events to communicate with the framework.</remarks>
    /// <exception cref="T:System.ArgumentNullException">
    /// <para><paramref name="propertyName"/> is <see langword="null" />.</para>
    /// </exception>
    public PropertyChangedDescription( string propertyName, object oldValue )
    {
      // Only the name is checked; a null old value is a valid known value and is stored as is.
      if( propertyName == null )
        throw new ArgumentNullException( "propertyName" );

      this.PropertyName = propertyName;
      this.OldValue = oldValue;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the name of the property that has changed.
    /// </summary>
    public string PropertyName { get; private set; }

    /// <summary>
    /// Gets the old value of the property that has changed, or the value <see cref="PropertyChangedDescription.UnsetValue"/>
    /// indicating that the caller does not know the old value.
    /// </summary>
    public object OldValue { get; private set; }

    #endregion

    #region NoValue Class

    /// <summary>
    /// Empty on purpose: its only use is to give the sentinel a type that no other code can create.
    /// </summary>
    private class NoValue
    {
    }

    #endregion
  }
}

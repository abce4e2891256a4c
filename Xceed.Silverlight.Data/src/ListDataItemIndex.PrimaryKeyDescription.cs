/*
 * Pairs a sort field with the type of a primary key column. The constructor rejects a null type
 * and stores the sort description as given.
 */
using System;
using System.ComponentModel;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal struct ListDataItemPrimaryKeyDescription
  {
    #region internal SortDescription Field {get; private set} EventuallyInlineProperty MEMBER

    internal SortDescription Field
    {
      get;
      private set;
    }
    #endregion

    #region internal Type Type {get; private set} EventuallyInlineProperty MEMBER

    internal Type Type
    {
      get;
      private set;
    }
    #endregion
  
    /// <summary>
    /// Chaining to this() initializes the struct's auto-property backing fields before they are
    /// assigned.
    /// </summary>
    internal ListDataItemPrimaryKeyDescription( SortDescription field, Type type )
      : this()
    {
      if( type == null )
      {
        throw new ArgumentNullException( "type" );
      }

      this.Field = field;
      this.Type = type;
    }
    }
}

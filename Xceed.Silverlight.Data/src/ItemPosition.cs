/*
 * A source position anchored on one non-null item, which Item returns as an object.
 */
using System;

namespace Xceed.Silverlight.Data
{
  internal class ItemPosition : SourcePosition
  {
    object m_item;

    internal ItemPosition( object item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      m_item = item;
    }

    internal object Item
    {
      get
      {
        return m_item;
      }
    }
  }
}

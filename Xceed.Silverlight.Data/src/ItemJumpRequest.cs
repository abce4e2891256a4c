/*
 * Holds the item to jump to; a null item is rejected, so Item is never null.
 */
using System;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Jump = {Item}" )]
  public sealed class ItemJumpRequest
  {
    private Object m_item;
    
    internal ItemJumpRequest( Object item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );
      
      m_item = item;
    }

    public Object Item
    {
      get { return m_item; }
    }
  }
}

/*
 * Pairs one group value with the index node holding the items of that group. Length, shown by the
 * debugger display, is the node's length, or 0 when there is no node.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( "Value = {Value}, Length = {Length}" )]
  internal class ListDataItemIndexGroup
  {
    internal ListDataItemIndexGroup( object groupValue, ListDataItemIndexNode container )
    {
      this.Value = groupValue;
      this.Container = container;
    }

    internal ListDataItemIndexNode Container
    {
      get;
      private set;
    }

    internal object Value
    {
      get;
      private set;
    }

    private int Length
    {
      get
      {
        if( this.Container == null )
          return 0;
        return this.Container.Length;
      }
    }
  }
}

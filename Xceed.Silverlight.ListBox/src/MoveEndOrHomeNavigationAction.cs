/*
 * Computes the scroll offset a panel should jump to for an end-or-home move: the start when not
 * scrolling forward, otherwise the last offset along the panel's scrolling axis.
 */
using System;

namespace Xceed.Silverlight.ListBox
{
  internal class MoveEndOrHomeNavigationAction : PanelNavigationActionBase
  {
    internal MoveEndOrHomeNavigationAction( PanelBase panel, NavigationInfo navigationInfo )
      : base( panel, navigationInfo )
    {
    }

    internal override double CalculateTargetScrollIndex()
    {
      if( !this.NavigationInfo.IsForwardScrolling )
        return 0;

      PanelBase panel = this.Panel;
      double viewportExtent, contentExtent;

      if( panel.GetScrollingOrientation() == System.Windows.Controls.Orientation.Vertical )
      {
        viewportExtent = panel.ViewportHeight;
        contentExtent = panel.ExtentHeight;
      }
      else
      {
        viewportExtent = panel.ViewportWidth;
        contentExtent = panel.ExtentWidth;
      }

      // Content 500 with viewport 200 gives 300; content that fits (100 in 200) clamps to 0.
      return Math.Max( 0, contentExtent - viewportExtent );
    }
  }
}

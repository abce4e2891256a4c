/*
 * Selects the grid row a Telerik context menu was opened on, by handling the menu's Opening event
 * while the behavior is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// Behavior to highlight/select row in grid which context menu is opened for
    /// </summary>
    public class GridViewExContextMenuBehavior : Behavior<RadContextMenu>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Opening += RadContextMenuOpening;
        }

        private void RadContextMenuOpening(object sender, RadRoutedEventArgs e)
        {
            // GetClickedElement gives null when the click was not on a row, for example on a
            // header or empty space, and then the selection is left alone.
            var gridViewRow = ((RadContextMenu) sender).GetClickedElement<GridViewRow>();
            if (gridViewRow != null)
            {
                gridViewRow.IsSelected = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Opening -= RadContextMenuOpening;
        }
    }
}

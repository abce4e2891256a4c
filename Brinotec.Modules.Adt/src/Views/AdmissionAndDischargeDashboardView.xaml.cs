/*
 * Hosts the admission and discharge dashboard, which MEF creates by its string contract name. MEF
 * also injects the view model through a write-only import, and that view model becomes the
 * DataContext. When a Telerik tile changes state, the handler resizes the fluid content inside
 * that tile to match.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdmissionAndDischargeDashboardView")]
    public partial class AdmissionAndDischargeDashboardView : UserControl
    {
        public AdmissionAndDischargeDashboardView()
        {
            InitializeComponent();
        }

        [Import]
        public AdmissionAndDischargeDashboardViewModel ViewModel
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// A maximized tile switches its content to the large layout, and a minimized or restored
        /// tile switches it back to normal.
        /// </summary>
        private void TileView1TileStateChanged(object sender, RadRoutedEventArgs e)
        {
            // The routed event can carry other sources, so anything that is not a tile view item
            // is ignored.
            var currentTile = e.OriginalSource as RadTileViewItem;
            if (currentTile != null)
            {
                // Searches the tile's descendants and changes only the first fluid content control
                // found; if there is none, the state change has no effect.
                var content = currentTile.ChildrenOfType<RadFluidContentControl>().FirstOrDefault();

                if (content != null)
                {
                    switch (currentTile.TileState)
                    {
                        case TileViewItemState.Maximized:
                            content.State = FluidContentControlState.Large;
                            break;

                        case TileViewItemState.Minimized:
                            content.State = FluidContentControlState.Normal;
                            break;

                        case TileViewItemState.Restored:
                            content.State = FluidContentControlState.Normal;
                            break;
                    }
                }
            }
        }
    }
}

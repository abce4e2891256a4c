// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Navigation.dll): tile view and fluid content.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public enum TileViewItemState
    {
        Restored,
        Maximized,
        Minimized
    }

    public enum FluidContentControlState
    {
        Small,
        Normal,
        Large
    }

    /// <summary>
    /// Items control of tiles; TileStateChanged is raised by a tile whose TileState changed.
    /// </summary>
    public class RadTileView : ItemsControl
    {
        public static readonly RoutedEvent TileStateChangedEvent = EventManager.RegisterRoutedEvent(
            "TileStateChanged", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTileView));

        public event RadRoutedEventHandler TileStateChanged
        {
            add { this.AddHandler(TileStateChangedEvent, value); }
            remove { this.RemoveHandler(TileStateChangedEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTileViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTileViewItem;
        }
    }

    /// <summary>
    /// One tile of a RadTileView.
    /// </summary>
    public class RadTileViewItem : HeaderedContentControl
    {
        public static readonly DependencyProperty TileStateProperty = DependencyProperty.Register(
            "TileState", typeof(TileViewItemState), typeof(RadTileViewItem), new PropertyMetadata(TileViewItemState.Restored, OnTileStateChanged));

        public TileViewItemState TileState
        {
            get { return (TileViewItemState)this.GetValue(TileStateProperty); }
            set { this.SetValue(TileStateProperty, value); }
        }

        /// <summary>
        /// Only the routed event is raised here, and the other tiles keep their states; Telerik's
        /// RadTileView minimizes the other tiles when one is maximized.
        /// </summary>
        private static void OnTileStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadTileViewItem)d;
            item.RaiseEvent(new RadRoutedEventArgs(RadTileView.TileStateChangedEvent, item));
        }
    }

    /// <summary>
    /// Content control with a size state.
    /// </summary>
    public class RadFluidContentControl : ContentControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State", typeof(FluidContentControlState), typeof(RadFluidContentControl), new PropertyMetadata(FluidContentControlState.Normal));

        public FluidContentControlState State
        {
            get { return (FluidContentControlState)this.GetValue(StateProperty); }
            set { this.SetValue(StateProperty, value); }
        }
    }
}

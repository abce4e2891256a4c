// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Navigation.dll): context menu and menu item.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Context menu attached to an element through RadContextMenu.ContextMenu. Before it opens it raises
    /// Opening, remembers the element it was opened on (UIElement) and the element under the pointer
    /// (GetClickedElement). A handler that sets Handled keeps it closed.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public static readonly RoutedEvent OpeningEvent = EventManager.RegisterRoutedEvent(
            "Opening", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        /// <summary>
        /// Raised by a RadMenuItem of the menu when it is clicked; Source and OriginalSource are the item.
        /// </summary>
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        private object clickedElement;

        public event RadRoutedEventHandler Opening
        {
            add { this.AddHandler(OpeningEvent, value); }
            remove { this.RemoveHandler(OpeningEvent, value); }
        }

        public event RadRoutedEventHandler ItemClick
        {
            add { this.AddHandler(ItemClickEvent, value); }
            remove { this.RemoveHandler(ItemClickEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadMenuItem;
        }

        /// <summary>
        /// The element the menu was last opened on.
        /// </summary>
        public UIElement UIElement { get; private set; }

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        /// <summary>
        /// The element under the pointer when the menu opened, or its nearest ancestor of type T.
        /// </summary>
        public T GetClickedElement<T>() where T : FrameworkElement
        {
            var element = this.clickedElement as DependencyObject;
            return element as T ?? (element == null ? null : element.ParentOfType<T>());
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as FrameworkElement;
            if (owner == null)
            {
                return;
            }

            if (e.OldValue != null)
            {
                owner.ContextMenuOpening -= OnOwnerContextMenuOpening;
            }

            owner.ContextMenu = (RadContextMenu)e.NewValue;
            if (e.NewValue != null)
            {
                owner.ContextMenuOpening += OnOwnerContextMenuOpening;
            }
        }

        private static void OnOwnerContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var owner = (FrameworkElement)sender;
            var menu = GetContextMenu(owner);
            if (menu == null)
            {
                return;
            }

            menu.UIElement = owner;
            menu.clickedElement = e.OriginalSource;
            var opening = new RadRoutedEventArgs(OpeningEvent, menu);
            menu.RaiseEvent(opening);
            e.Handled = opening.Handled;
        }
    }

    /// <summary>
    /// Menu item that also raises RadContextMenu.ItemClick when clicked. The event starts at the item's
    /// top-level item: OriginalSource is the clicked item, Source the top-level item.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        /// <summary>
        /// The menu the item belongs to, through any parent items.
        /// </summary>
        public ItemsControl Menu
        {
            get
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(this);
                while (owner is MenuItem)
                {
                    owner = ItemsControl.ItemsControlFromItemContainer(owner);
                }

                return owner;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            MenuItem topItem = this;
            while (ItemsControl.ItemsControlFromItemContainer(topItem) is MenuItem parent)
            {
                topItem = parent;
            }

            var args = new RadRoutedEventArgs(RadContextMenu.ItemClickEvent, this);
            args.Source = topItem;
            topItem.RaiseEvent(args);
        }

        public event RadRoutedEventHandler ItemClick
        {
            add { this.AddHandler(RadContextMenu.ItemClickEvent, value); }
            remove { this.RemoveHandler(RadContextMenu.ItemClickEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadMenuItem;
        }
    }
}

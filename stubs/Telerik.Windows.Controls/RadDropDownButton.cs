// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): drop-down button and the ribbon buttons.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A button that opens DropDownContent in a popup below itself; a click toggles IsOpen.
    /// </summary>
    public class RadDropDownButton : Button
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null, OnDropDownContentChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(RadDropDownButton), new PropertyMetadata(false, OnIsOpenChanged));

        private readonly Popup popup;
        private readonly ContentControl popupContent = new ContentControl();

        public RadDropDownButton()
        {
            this.popup = new Popup { Child = this.popupContent, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            this.popup.Closed += (sender, e) => this.IsOpen = false;
        }

        /// <summary>
        /// DropDownOpening and DropDownClosed are plain events here, so only handlers attached to
        /// this button receive them; in Telerik's RadDropDownButton they are routed events that
        /// bubble.
        /// </summary>
        public event RoutedEventHandler DropDownOpening;

        public event RoutedEventHandler DropDownClosed;

        public object DropDownContent
        {
            get { return this.GetValue(DropDownContentProperty); }
            set { this.SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)this.GetValue(IsOpenProperty); }
            set { this.SetValue(IsOpenProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            this.IsOpen = !this.IsOpen;
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDropDownButton)d).popupContent.Content = e.NewValue;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadDropDownButton)d;
            bool isOpen = (bool)e.NewValue;
            if (isOpen && button.DropDownOpening != null)
            {
                button.DropDownOpening(button, new RoutedEventArgs());
            }

            button.popup.IsOpen = isOpen;
            if (!isOpen && button.DropDownClosed != null)
            {
                button.DropDownClosed(button, new RoutedEventArgs());
            }
        }
    }

    /// <summary>
    /// Ribbon drop-down button with a large image.
    /// </summary>
    public class RadRibbonDropDownButton : RadDropDownButton
    {
        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.Register(
            "LargeImage", typeof(ImageSource), typeof(RadRibbonDropDownButton), new PropertyMetadata(null));

        public ImageSource LargeImage
        {
            get { return (ImageSource)this.GetValue(LargeImageProperty); }
            set { this.SetValue(LargeImageProperty, value); }
        }
    }

    /// <summary>
    /// Ribbon radio button with a large image.
    /// </summary>
    public class RadRibbonRadioButton : RadioButton
    {
        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.Register(
            "LargeImage", typeof(ImageSource), typeof(RadRibbonRadioButton), new PropertyMetadata(null));

        public ImageSource LargeImage
        {
            get { return (ImageSource)this.GetValue(LargeImageProperty); }
            set { this.SetValue(LargeImageProperty, value); }
        }
    }

    /// <summary>
    /// Ribbon toggle button with a large image.
    /// </summary>
    public class RadRibbonToggleButton : ToggleButton
    {
        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.Register(
            "LargeImage", typeof(ImageSource), typeof(RadRibbonToggleButton), new PropertyMetadata(null));

        public ImageSource LargeImage
        {
            get { return (ImageSource)this.GetValue(LargeImageProperty); }
            set { this.SetValue(LargeImageProperty, value); }
        }
    }
}

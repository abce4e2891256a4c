/*
 * Swaps a ribbon drop-down button's large image for an "-Inverse" file while its drop-down is
 * open, and restores it on close, by rewriting the image's URI string. Both handlers require
 * LargeImage to be a BitmapImage with a UriSource. The target field keeps the hooked button so
 * that OnDetaching unhooks the same instance.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// Switches <see cref="RadRibbonDropDownButton"/>'s <see cref="RadRibbonDropDownButton.LargeImage"/>
    /// to its "-Inverse" variant while the drop down is open and back when it closes.
    /// </summary>
    public class RadRibbonDropDownButtonThemeAwareBehavior : Behavior<RadRibbonDropDownButton> {
        private RadRibbonDropDownButton target;

        protected override void OnAttached() {
            base.OnAttached();
            target = AssociatedObject;
            target.DropDownOpening += target_DropDownOpening;
            target.DropDownClosed += target_DropDownClosed;
        }

        private void target_DropDownClosed(object sender, RoutedEventArgs e) {
            RadRibbonDropDownButton button = (RadRibbonDropDownButton)sender;
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            // Every "-Inverse" in the URI is removed, so "/Images/Open-Inverse.png" becomes
            // "/Images/Open.png".
            var uri = ((BitmapImage)button.LargeImage).UriSource.ToString().Replace("-Inverse", "");
            button.LargeImage = (ImageSource) imageSourceConverter.ConvertFromString(uri);
        }

        private void target_DropDownOpening(object sender, RoutedEventArgs e) {
            RadRibbonDropDownButton button = (RadRibbonDropDownButton)sender;
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            var originalUriString = ((BitmapImage)button.LargeImage).UriSource.ToString();
            // The suffix goes before the last dot, so "/Images/Open.png" becomes
            // "/Images/Open-Inverse.png". A URI with no dot makes LastIndexOf return -1, and
            // Insert then throws.
            var uri = originalUriString.Insert(originalUriString.LastIndexOf('.'), "-Inverse");
            button.LargeImage = (ImageSource)imageSourceConverter.ConvertFromString(uri);
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            target.DropDownOpening -= target_DropDownOpening;
            target.DropDownClosed -= target_DropDownClosed;
            target = null;
        }
    }
}

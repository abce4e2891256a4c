/*
 * Puts a ribbon toggle button's "-Inverse" large image in place while it is checked and the plain
 * image back when it is unchecked. The swap edits the BitmapImage's URI string and converts it
 * into a new ImageSource. LargeImage must be a BitmapImage with a UriSource. The target field
 * keeps the button whose events were hooked, so OnDetaching can unhook them.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// Switches <see cref="RadRibbonToggleButton"/>'s <see cref="RadRibbonToggleButton.LargeImage"/>
    /// to its "-Inverse" variant while checked and back when unchecked.
    /// </summary>
    public class RadRibbonToggleButtonThemeAwareBehavior : Behavior<RadRibbonToggleButton> {
        private RadRibbonToggleButton target;

        protected override void OnAttached() {
            base.OnAttached();
            target = AssociatedObject;
            target.Checked += target_Checked;
            target.Unchecked += target_Unchecked;
        }

        private void target_Unchecked(object sender, RoutedEventArgs e) {
            RadRibbonToggleButton button = (RadRibbonToggleButton) sender;

            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            // Every "-Inverse" is dropped, so "/Icons/Grid-Inverse.png" becomes "/Icons/Grid.png".
            var uri = ((BitmapImage) button.LargeImage).UriSource.ToString().Replace("-Inverse","");
            button.LargeImage = (ImageSource) imageSourceConverter.ConvertFromString(uri);
        }

        private void target_Checked(object sender, RoutedEventArgs e) {
            RadRibbonToggleButton button = (RadRibbonToggleButton)sender;
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            var originalUriString = ((BitmapImage)button.LargeImage).UriSource.ToString();
            // The suffix lands before the last dot, so "/Icons/Grid.png" becomes
            // "/Icons/Grid-Inverse.png". If the URI has no dot, LastIndexOf returns -1 and Insert
            // throws.
            var uri = originalUriString.Insert(originalUriString.LastIndexOf('.'), "-Inverse");
            button.LargeImage = (ImageSource)imageSourceConverter.ConvertFromString(uri);
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            target.Checked -= target_Checked;
            target.Unchecked -= target_Unchecked;
            target = null;
        }
    }
}

/*
 * Shows a ribbon radio button's "-Inverse" large image while it is checked and the plain one when
 * it is unchecked, by editing the image URI and converting it back into an ImageSource. LargeImage
 * must be a BitmapImage with a UriSource for either handler to work. The target field holds the
 * button whose events were hooked, so OnDetaching can unhook them.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// Switches <see cref="RadRibbonRadioButton"/>'s <see cref="RadRibbonRadioButton.LargeImage"/>
    /// to its "-Inverse" variant while checked and back when unchecked.
    /// </summary>
    public class RadRibbonRadioButtonThemeAwareBehavior : Behavior<RadRibbonRadioButton> {
        private RadRibbonRadioButton target;

        protected override void OnAttached() {
            base.OnAttached();
            target = AssociatedObject;
            target.Checked += target_Checked;
            target.Unchecked += target_Unchecked;
        }

        private void target_Unchecked(object sender, RoutedEventArgs e) {
            RadRibbonRadioButton button = (RadRibbonRadioButton) sender;
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            // Strips every "-Inverse", turning "/Icons/Day-Inverse.png" back into
            // "/Icons/Day.png".
            var uri = ((BitmapImage) button.LargeImage).UriSource.ToString().Replace("-Inverse","");
            button.LargeImage = (ImageSource) imageSourceConverter.ConvertFromString(uri);
        }

        private void target_Checked(object sender, RoutedEventArgs e) {
            RadRibbonRadioButton button = (RadRibbonRadioButton) sender;
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            var originalUriString = ((BitmapImage)button.LargeImage).UriSource.ToString();
            // Inserting at the last dot turns "/Icons/Day.png" into "/Icons/Day-Inverse.png". If
            // the URI has no dot, LastIndexOf gives -1 and Insert throws.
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

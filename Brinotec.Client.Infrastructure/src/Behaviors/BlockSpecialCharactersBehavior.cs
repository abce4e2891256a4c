/*
 * Attaches to a TextBox and swallows key presses that the IsUrlReserved and IsUrlUnsafe key
 * extensions flag. It tracks the Shift key itself between KeyDown and KeyUp, so the unsafe check
 * can tell shifted keys apart. Both handlers return at once while the box is collapsed, disabled
 * or read-only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Brinotec.Client.Infrastructure.Util;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class BlockSpecialCharactersBehavior : Behavior<TextBox>
    {
        private bool isShiftPressed;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnKeyDown;
            AssociatedObject.KeyUp += OnKeyUp;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (AssociatedObject.Visibility == Visibility.Collapsed ||
                AssociatedObject.IsEnabled == false ||
                AssociatedObject.IsReadOnly)
            {
                return;
            }

            if (e.Key == Key.Shift)
            {
                isShiftPressed = true;
            }

            // Handled true keeps the key from the TextBox. Any key not flagged is passed through,
            // since Handled is written as false for it.
            e.Handled = e.Key.IsUrlReserved() || e.Key.IsUrlUnsafe(e.PlatformKeyCode, isShiftPressed);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (AssociatedObject.Visibility == Visibility.Collapsed ||
                AssociatedObject.IsEnabled == false ||
                AssociatedObject.IsReadOnly)
            {
                return;
            }

            if (e.Key == Key.Shift)
            {
                isShiftPressed = false;
            }
        }
    }
}

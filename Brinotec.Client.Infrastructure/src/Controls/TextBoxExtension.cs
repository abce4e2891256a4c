/*
 * Attached properties that add text clean-up to a TextBox. IsUpperCase, once set to true, hooks
 * LostFocus so the text is upper-cased on leaving the box and also trimmed unless Trim is false;
 * Trim has no handler of its own and is read only at that moment. RemoveLeadingZeros, once set to
 * true, hooks TextChanged and strips leading '0' characters after every edit. Both change
 * callbacks throw InvalidOperationException when the target is not a TextBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Controls
{
    public class TextBoxExtension
    {
        public static readonly DependencyProperty IsUpperCaseProperty = DependencyProperty.RegisterAttached("IsUpperCase", typeof(bool), typeof(TextBoxExtension), new PropertyMetadata(false, OnIsUpperCaseChanged));
        /// <summary>
        /// Defaults to true, so upper-casing also trims unless Trim is explicitly set to false.
        /// </summary>
        public static readonly DependencyProperty TrimProperty = DependencyProperty.RegisterAttached("Trim", typeof(bool), typeof(TextBoxExtension), new PropertyMetadata(true));
        public static readonly DependencyProperty RemoveLeadingZerosProperty = DependencyProperty.RegisterAttached("RemoveLeadingZeros", typeof(bool), typeof(TextBoxExtension), new PropertyMetadata(false, OnRemoveLeadingZerosChanged));

        public static bool GetIsUpperCase(DependencyObject element)
        {
            // Each accessor rejects a null element with ArgumentNullException before touching the
            // property.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsUpperCaseProperty);
        }

        public static void SetIsUpperCase(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsUpperCaseProperty, value);
        }

        public static bool GetTrim(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(TrimProperty);
        }

        public static void SetTrim(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(TrimProperty, value);
        }

        public static bool GetRemoveLeadingZeros(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(RemoveLeadingZerosProperty);
        }

        public static void SetRemoveLeadingZeros(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(RemoveLeadingZerosProperty, value);
        }

        private static void OnIsUpperCaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
            {
                throw new InvalidOperationException("The TextBoxExtension.IsUpperCase attached property can only be applied to TextBox controls.");
            }

            if (GetIsUpperCase(textBox))
            {
                // Only a change to true adds the handler; the value read here is the new one.
                textBox.LostFocus += textBox_LostFocus;
            }
        }

        private static void OnRemoveLeadingZerosChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
            {
                throw new InvalidOperationException("The TextBoxExtension.RemoveLeadingZeros attached property can only be applied to TextBox controls.");
            }

            if (GetRemoveLeadingZeros(textBox))
            {
                // Only a change to true adds the handler, which then runs on every edit.
                textBox.TextChanged += textBox_TextChanged;
            }
        }

        static void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;

            var trim = GetTrim(textBox);

            // Example: " ab " becomes "AB" with Trim true and " AB " with Trim false.
            textBox.Text = trim ? textBox.Text.ToUpper().Trim() : textBox.Text.ToUpper();
        }

        static void textBox_TextChanged(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;

            // Example: "007" becomes "7" and "000" becomes empty. Assigning Text can raise
            // TextChanged again, but that pass finds no leading zero and leaves the text as it is.
            textBox.Text = textBox.Text.TrimStart(new Char[] { '0' });
        }
    }
}

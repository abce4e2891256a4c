// Stand-in for the Blend SDK's Microsoft.Expression.Interactivity.Core.ChangePropertyAction: sets a property by name
// on the target object when its trigger fires.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Sets PropertyName on TargetObject, or on the element the trigger is attached to, to Value; a
    /// text Value such as "True" is converted to the property's type.
    /// </summary>
    public class ChangePropertyAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(ChangePropertyAction), null);

        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(ChangePropertyAction), null);

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ChangePropertyAction), null);

        public object TargetObject
        {
            get { return this.GetValue(TargetObjectProperty); }
            set { this.SetValue(TargetObjectProperty, value); }
        }

        public string PropertyName
        {
            get { return (string)this.GetValue(PropertyNameProperty); }
            set { this.SetValue(PropertyNameProperty, value); }
        }

        public object Value
        {
            get { return this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Unlike the Blend SDK's ChangePropertyAction, which derives from TargetedTriggerAction
        /// and also offers TargetName, Duration, Ease and Increment, this stub has none of those
        /// and always sets Value on the target at once, with no animation and no adding to the
        /// current value.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var target = this.TargetObject ?? this.AssociatedObject;
            if (target == null || string.IsNullOrEmpty(this.PropertyName))
            {
                return;
            }

            var property = target.GetType().GetProperty(this.PropertyName);
            if (property == null || !property.CanWrite)
            {
                throw new ArgumentException(string.Format("{0} has no settable property {1}.", target.GetType().Name, this.PropertyName));
            }

            var value = this.Value;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                var converter = TypeDescriptor.GetConverter(property.PropertyType);
                value = value is string
                            ? converter.ConvertFromString(null, CultureInfo.InvariantCulture, (string)value)
                            : converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }

            property.SetValue(target, value, null);
        }
    }
}

// Stand-in for the Blend SDK's Microsoft.Expression.Interactivity.Core.CallMethodAction: calls a method by name on
// the target object when its trigger fires.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Calls MethodName on TargetObject, or on the element the trigger is attached to when no target
    /// is set. The method takes no arguments, or the sender and the event arguments.
    /// </summary>
    public class CallMethodAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(CallMethodAction), null);

        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.Register("MethodName", typeof(string), typeof(CallMethodAction), null);

        public object TargetObject
        {
            get { return this.GetValue(TargetObjectProperty); }
            set { this.SetValue(TargetObjectProperty, value); }
        }

        public string MethodName
        {
            get { return (string)this.GetValue(MethodNameProperty); }
            set { this.SetValue(MethodNameProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var target = this.TargetObject ?? this.AssociatedObject;
            if (target == null || string.IsNullOrEmpty(this.MethodName))
            {
                return;
            }

            var methods = target.GetType()
                                .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                                .Where(m => m.Name == this.MethodName && m.ReturnType == typeof(void))
                                .ToList();

            var withoutArguments = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (withoutArguments != null)
            {
                withoutArguments.Invoke(target, null);
                return;
            }

            var handler = methods.FirstOrDefault(m =>
            {
                var parameters = m.GetParameters();
                return parameters.Length == 2
                       && parameters[0].ParameterType == typeof(object)
                       && (parameter == null || parameters[1].ParameterType.IsInstanceOfType(parameter));
            });
            if (handler == null)
            {
                throw new ArgumentException(string.Format("{0} has no method {1}() or {1}(object, EventArgs).", target.GetType().Name, this.MethodName));
            }

            handler.Invoke(target, new[] { this.AssociatedObject, parameter });
        }
    }
}

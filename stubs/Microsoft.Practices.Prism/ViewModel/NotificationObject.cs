// Stand-in for Prism 4's NotificationObject: INotifyPropertyChanged with the name and expression forms of RaisePropertyChanged.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises for the property the expression reads, e.g. () => Name.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            var property = memberExpression == null ? null : memberExpression.Member as PropertyInfo;
            // Prism also rejects a static property with ArgumentException; this stub raises the
            // event for its name.
            if (property == null)
            {
                throw new ArgumentException("The expression must read a property.", "propertyExpression");
            }

            this.RaisePropertyChanged(property.Name);
        }
    }
}

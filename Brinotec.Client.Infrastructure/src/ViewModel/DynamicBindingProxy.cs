/*
 * Wraps an object so that dynamic member access, such as binding to a DynamicObject, reads and
 * writes the object's public instance properties by reflection. Property lookups are built once
 * per type and cached. Successful writes raise PropertyChanged on the proxy, not on the wrapped
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public class DynamicBindingProxy<T> : DynamicObject, INotifyPropertyChanged
    {
        private readonly T instance;
        private readonly string typeName;

        /// <summary>
        /// This field is static in a generic class, so each closed DynamicBindingProxy&lt;T&gt; has
        /// its own dictionary, keyed by T's full name and holding that one entry.
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, PropertyInfo>> Properties =
            new Dictionary<string, Dictionary<string, PropertyInfo>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public DynamicBindingProxy(T instance)
        {
            this.instance = instance;
            var type = typeof(T);
            typeName = type.FullName;

            if (!Properties.ContainsKey(typeName))
            {
                SetProperties(type, typeName);
            }
        }

        private static void SetProperties(Type type, string typeName)
        {
            // Keyed by property name. Two public properties with the same name, such as one hiding
            // a base property, make ToDictionary throw.
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).ToDictionary(
                prop => prop.Name);

            Properties.Add(typeName, properties);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // An unknown name returns false, which makes the dynamic binder throw for that member
            // access.
            if (Properties[typeName].ContainsKey(binder.Name))
            {
                result = Properties[typeName][binder.Name].GetValue(instance, null);
                return true;
            }

            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Writes to a name that is not a public property of T return false and raise no change
            // notification.
            if (Properties[typeName].ContainsKey(binder.Name))
            {
                Properties[typeName][binder.Name].SetValue(instance, value, null);
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(binder.Name));
                return true;
            }
            return false;
        }

    }
}

// Stand-in for WebActivator's attributes (the package is not served).
using System;
using System.Reflection;

namespace WebActivator
{
    /// <summary>Names a static method to run before Application_Start.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }

        public string MethodName { get; }

        internal void InvokeMethod()
        {
            Invoke(Type, MethodName);
        }

        internal static void Invoke(Type type, string methodName)
        {
            var method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                throw new MissingMethodException(type.FullName, methodName);
            }

            method.Invoke(null, null);
        }
    }

    /// <summary>Names a static method to run when the web application shuts down.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ApplicationShutdownMethodAttribute : Attribute
    {
        public ApplicationShutdownMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }

        public string MethodName { get; }

        internal void InvokeMethod()
        {
            PreApplicationStartMethodAttribute.Invoke(Type, MethodName);
        }
    }
}

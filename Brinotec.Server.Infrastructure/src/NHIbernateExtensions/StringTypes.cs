using System;
using NHibernate.SqlTypes;

namespace Brinotec.Infrastructure.NHIbernateExtensions
{
    /// <summary>
    /// A string whose empty value is written as a database null, as the database keeps no empty
    /// strings.
    /// </summary>
    public class NullStringType : CacheUserType
    {
        public override SqlType[] SqlTypes
        {
            get { return new[] { SqlTypeFactory.GetString(255) }; }
        }

        public override Type ReturnedType
        {
            get { return typeof(string); }
        }

        protected override object FromDatabase(object value)
        {
            return value == null ? null : Convert.ToString(value);
        }

        protected override object ToDatabase(object value)
        {
            return string.IsNullOrEmpty((string)value) ? null : value;
        }
    }

    /// <summary>
    /// The id of a sub-record: stored as "parent||child", shown as "parent-child".
    /// </summary>
    public class CompositeId : NullStringType
    {
        protected override object FromDatabase(object value)
        {
            return value == null ? null : Convert.ToString(value).Replace("||", "-");
        }

        protected override object ToDatabase(object value)
        {
            return ((string)value).Replace("-", "||");
        }
    }
}

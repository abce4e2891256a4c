using System;
using System.Data.Common;
using System.Globalization;
using NHibernate.Engine;
using NHibernate.SqlTypes;
using NHibernate.UserTypes;

namespace Brinotec.Infrastructure.NHIbernateExtensions
{
    /// <summary>
    /// Base of the immutable column types: each type only says how a database value becomes a
    /// property value and back. LINQ queries that compare such a property with a constant get the
    /// constant as its column value.
    /// </summary>
    public abstract class CacheUserType : IEnhancedUserType
    {
        public abstract SqlType[] SqlTypes { get; }

        public abstract Type ReturnedType { get; }

        public bool IsMutable
        {
            get { return false; }
        }

        /// <summary>
        /// The property value for a column value; a database null arrives as null.
        /// </summary>
        protected abstract object FromDatabase(object value);

        /// <summary>
        /// The column value for a property value; null writes a database null.
        /// </summary>
        protected abstract object ToDatabase(object value);

        public object NullSafeGet(DbDataReader rs, string[] names, ISessionImplementor session, object owner)
        {
            var ordinal = rs.GetOrdinal(names[0]);
            return FromDatabase(rs.IsDBNull(ordinal) ? null : rs.GetValue(ordinal));
        }

        public void NullSafeSet(DbCommand cmd, object value, int index, ISessionImplementor session)
        {
            cmd.Parameters[index].Value = (value == null ? null : ToDatabase(value)) ?? DBNull.Value;
        }

        public new bool Equals(object x, object y)
        {
            return object.Equals(x, y);
        }

        public int GetHashCode(object x)
        {
            return x == null ? 0 : x.GetHashCode();
        }

        public object DeepCopy(object value)
        {
            return value;
        }

        public object Replace(object original, object target, object owner)
        {
            return original;
        }

        public object Assemble(object cached, object owner)
        {
            return cached;
        }

        public object Disassemble(object value)
        {
            return value;
        }

        public string ObjectToSQLString(object value)
        {
            var column = value == null ? null : ToDatabase(value);
            return column == null ? "null" : "'" + Text(column).Replace("'", "''") + "'";
        }

        public string ToXMLString(object value)
        {
            return Text(value);
        }

        public object FromXMLString(string xml)
        {
            return FromDatabase(xml);
        }

        protected static string Text(object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
        }
    }

    /// <summary>
    /// A flag kept as one code letter when set and as a database null when not.
    /// </summary>
    public abstract class CodeNullType : CacheUserType
    {
        protected abstract string Code { get; }

        public override SqlType[] SqlTypes
        {
            get { return new[] { new SqlType(System.Data.DbType.AnsiStringFixedLength, 1) }; }
        }

        public override Type ReturnedType
        {
            get { return typeof(bool); }
        }

        protected override object FromDatabase(object value)
        {
            return string.Equals(Text(value), Code, StringComparison.OrdinalIgnoreCase);
        }

        protected override object ToDatabase(object value)
        {
            return (bool)value ? Code : null;
        }
    }
}

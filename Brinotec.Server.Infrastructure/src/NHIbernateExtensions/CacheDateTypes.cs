using System;
using System.Data;
using System.Globalization;
using Brinotec.Infrastructure.Util;
using NHibernate.SqlTypes;

namespace Brinotec.Infrastructure.NHIbernateExtensions
{
    /// <summary>
    /// A date without time. An empty or unreadable stored value reads as null.
    /// </summary>
    public class CacheDateType : CacheUserType
    {
        public override SqlType[] SqlTypes
        {
            get { return new[] { SqlTypeFactory.Date }; }
        }

        public override Type ReturnedType
        {
            get { return typeof(DateTime?); }
        }

        protected override object FromDatabase(object value)
        {
            if (value is DateTime)
            {
                return value;
            }

            DateTime date;
            return DateTime.TryParse(Text(value), CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? (object)date : null;
        }

        protected override object ToDatabase(object value)
        {
            return ((DateTime)value).Date;
        }
    }

    /// <summary>
    /// A date with its time.
    /// </summary>
    public class CacheDateTimeType : CacheDateType
    {
        public override SqlType[] SqlTypes
        {
            get { return new[] { SqlTypeFactory.DateTime }; }
        }

        protected override object ToDatabase(object value)
        {
            return (DateTime)value;
        }
    }

    /// <summary>
    /// A date kept as the stored internal date number, YYYMMDD with YYY = year - 1700, for
    /// example 3240305 for 5 March 2024.
    /// </summary>
    public class CacheInternalDateType : CacheUserType
    {
        public override SqlType[] SqlTypes
        {
            get { return new[] { new SqlType(DbType.Decimal, 14, 6) }; }
        }

        public override Type ReturnedType
        {
            get { return typeof(DateTime); }
        }

        protected override object FromDatabase(object value)
        {
            var text = Text(value);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // FromInternal reads hours and minutes only, from the trimmed fraction: 3240305.143000
            // is read as 3240305.143, which is 14:30.
            var dot = text.IndexOf('.');
            if (dot >= 0)
            {
                text = text.Substring(0, Math.Min(text.Length, dot + 5)).TrimEnd('0').TrimEnd('.');
            }

            return text.FromInternal();
        }

        protected override object ToDatabase(object value)
        {
            return decimal.Parse(Internal((DateTime)value), CultureInfo.InvariantCulture);
        }

        protected virtual string Internal(DateTime value)
        {
            return value.ToInternal().Split('.')[0];
        }
    }

    /// <summary>
    /// A date and time kept as the stored internal date number, YYYMMDD.HHMM, for example
    /// 3240305.143 for 5 March 2024 14:30.
    /// </summary>
    public class CacheInternalDateTimeType : CacheInternalDateType
    {
        protected override string Internal(DateTime value)
        {
            return value.ToInternal().TrimEnd('.');
        }
    }
}

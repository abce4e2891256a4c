using System;
using System.Data;
using NHibernate.SqlTypes;

namespace Brinotec.Infrastructure.NHIbernateExtensions
{
    /// <summary>
    /// A flag kept as '1' (true) or '0' (false); a database null reads as false.
    /// </summary>
    public class ZeroOneType : CacheUserType
    {
        public override SqlType[] SqlTypes
        {
            get { return new[] { new SqlType(DbType.AnsiStringFixedLength, 1) }; }
        }

        public override Type ReturnedType
        {
            get { return typeof(bool); }
        }

        protected override object FromDatabase(object value)
        {
            return value is bool ? value : Text(value) == "1";
        }

        protected override object ToDatabase(object value)
        {
            return (bool)value ? "1" : "0";
        }
    }

    /// <summary>
    /// A flag kept as 'Y' when set and as a database null when not.
    /// </summary>
    public class YesNullType : CodeNullType
    {
        protected override string Code
        {
            get { return "Y"; }
        }
    }

    /// <summary>
    /// The variable appointment length flag: 'V' (yes, variable length) or a database null.
    /// </summary>
    public class VariableLengthYesNoType : CodeNullType
    {
        protected override string Code
        {
            get { return "V"; }
        }
    }

    /// <summary>
    /// An inactive flag kept as 'I' (inactive, true) or 'A' (active, false).
    /// </summary>
    public class InactiveActiveType : CodeNullType
    {
        protected override string Code
        {
            get { return "I"; }
        }

        protected override object ToDatabase(object value)
        {
            return (bool)value ? "I" : "A";
        }
    }

    /// <summary>
    /// An inactive flag kept as 'I' when inactive and as a database null when active.
    /// </summary>
    public class InactiveNullType : CodeNullType
    {
        protected override string Code
        {
            get { return "I"; }
        }
    }

    /// <summary>
    /// The overbook flag of an appointment: 'O' or a database null.
    /// </summary>
    public class OverbookNullStringType : CodeNullType
    {
        protected override string Code
        {
            get { return "O"; }
        }
    }

    /// <summary>
    /// The cancelled flag of an appointment: 'C' or a database null.
    /// </summary>
    public class CancelledNullStringType : CodeNullType
    {
        protected override string Code
        {
            get { return "C"; }
        }
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Brinotec.Infrastructure.Util;
using NHibernate.Dialect;
using NHibernate.Engine;
using NHibernate.Id;
using NHibernate.Proxy;
using NHibernate.SqlCommand;
using NHibernate.SqlTypes;
using NHibernate.Type;

namespace Brinotec.Infrastructure.NHIbernateExtensions
{
    /// <summary>
    /// Base of the sub-record id generators: the id is "parent||child", built from properties of
    /// the entity named by the mapping's parameters.
    /// </summary>
    public abstract class CompositeGenerator : IIdentifierGenerator, IConfigurable
    {
        protected IDictionary<string, string> Parameters { get; private set; }

        protected Dialect Dialect { get; private set; }

        public void Configure(IType type, IDictionary<string, string> parms, Dialect dialect)
        {
            Parameters = parms;
            Dialect = dialect;
        }

        public abstract object Generate(ISessionImplementor session, object obj);

        public Task<object> GenerateAsync(ISessionImplementor session, object obj, CancellationToken cancellationToken)
        {
            return Task.FromResult(Generate(session, obj));
        }

        /// <summary>
        /// The value of the named property: an entity gives its id, a date its value.
        /// </summary>
        protected static object Value(ISessionImplementor session, object obj, string property)
        {
            var value = obj.GetType().GetProperty(property).GetValue(obj, null);
            var proxy = value as INHibernateProxy;
            if (proxy != null)
            {
                return proxy.HibernateLazyInitializer.Identifier;
            }

            var metadata = value == null ? null : session.Factory.GetClassMetadata(value.GetType());
            return metadata == null ? value : metadata.GetIdentifier(value);
        }

        protected string Key(ISessionImplementor session, object obj, string parameter)
        {
            return Convert.ToString(Value(session, obj, Parameters[parameter]), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// "parent||n", where n is one more than the highest maxColumn value among the parent's
    /// sub-records; parameters maxColumn and keyProperty.
    /// </summary>
    public class CompositeIncrementGenerator : CompositeGenerator
    {
        private static readonly ConditionalWeakTable<ISessionImplementor, Dictionary<string, long>> Generated = new ConditionalWeakTable<ISessionImplementor, Dictionary<string, long>>();

        public override object Generate(ISessionImplementor session, object obj)
        {
            string schema, catalog;
            Parameters.TryGetValue("schema", out schema);
            Parameters.TryGetValue("catalog", out catalog);
            var parent = Key(session, obj, "keyProperty");
            var sql = new SqlString(
                "select max(", Parameters["maxColumn"], ") from ", Dialect.Qualify(catalog, schema, Parameters["target_table"]),
                " where ", Parameters["target_column"], " like ", Parameter.Placeholder);

            var command = session.Batcher.PrepareCommand(CommandType.Text, sql, new[] { SqlTypeFactory.GetString(255) });
            command.Parameters[0].Value = parent + "||%";
            DbDataReader reader = null;
            try
            {
                reader = session.Batcher.ExecuteReader(command);
                var max = reader.Read() && !reader.IsDBNull(0) ? Convert.ToInt64(reader.GetValue(0)) : 0;
                // Rows given a number in this session are not in the table before the flush.
                var generated = Generated.GetOrCreateValue(session);
                var key = Parameters["target_table"] + "|" + parent;
                long last;
                if (generated.TryGetValue(key, out last) && last > max)
                {
                    max = last;
                }
                generated[key] = max + 1;
                return parent + "||" + (max + 1);
            }
            finally
            {
                session.Batcher.CloseCommand(command, reader);
            }
        }
    }

    /// <summary>
    /// "key1||key2"; parameters key1Property and key2Property.
    /// </summary>
    public class CompositeIdentityGenerator : CompositeGenerator
    {
        public override object Generate(ISessionImplementor session, object obj)
        {
            return Key(session, obj, "key1Property") + "||" + Key(session, obj, "key2Property");
        }
    }

    /// <summary>
    /// "parent||date" with the stored internal date, for example "12||3240305"; parameters
    /// keyProperty and dateProperty.
    /// </summary>
    public class CompositeDateGenerator : CompositeGenerator
    {
        public override object Generate(ISessionImplementor session, object obj)
        {
            return Key(session, obj, "keyProperty") + "||" + Internal((DateTime)Value(session, obj, Parameters["dateProperty"]));
        }

        protected virtual string Internal(DateTime value)
        {
            return value.ToInternal().Split('.')[0];
        }
    }

    /// <summary>
    /// "parent||date.time" with the stored internal date and time, for example
    /// "12||3240305.143"; parameters keyProperty and dateProperty.
    /// </summary>
    public class CompositeDateTimeGenerator : CompositeDateGenerator
    {
        protected override string Internal(DateTime value)
        {
            return value.ToInternal().TrimEnd('.');
        }
    }
}

// Stand-in for the Caché provider's CacheParameter: a value bound to a positional "?" marker.
using System.Data;
using System.Data.Common;

namespace InterSystems.Data.CacheClient
{
    public class CacheParameter : DbParameter
    {
        public CacheParameter()
        {
        }

        public CacheParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public override DbType DbType { get; set; } = DbType.String;

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }
}

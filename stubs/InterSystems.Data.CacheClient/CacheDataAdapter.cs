// Stand-in for the Caché provider's CacheDataAdapter: fills data sets from a CacheCommand.
using System.Data.Common;

namespace InterSystems.Data.CacheClient
{
    public class CacheDataAdapter : DbDataAdapter
    {
        public CacheDataAdapter(CacheCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public CacheDataAdapter(string selectCommandText, CacheADOConnection selectConnection)
            : this(new CacheCommand(selectCommandText, selectConnection))
        {
        }

        public new CacheCommand SelectCommand
        {
            get { return (CacheCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}

// Stand-in for the Caché provider's CacheConnection: the connection class Brinotec creates and opens.
using System.Data;

namespace InterSystems.Data.CacheClient
{
    public class CacheConnection : CacheADOConnection
    {
        public new CacheTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return (CacheTransaction)BeginDbTransaction(isolationLevel);
        }
    }
}

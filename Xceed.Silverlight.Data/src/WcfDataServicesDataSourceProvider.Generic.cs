/*
 * A sealed, concrete provider over a WCF Data Services query; both constructors pass straight to
 * the generic base, and the internal one supplies no DataServiceContext.
 */
using System.Data.Services.Client;

namespace Xceed.Silverlight.Data
{
  public sealed class WcfDataServicesDataSourceProvider<TElement> : WcfDataServicesDataSourceProviderBase<TElement>
  {
    #region Constructors

    public WcfDataServicesDataSourceProvider(DataServiceQuery<TElement> dataServiceQuery, DataServiceContext dataServiceContext)
      : base(dataServiceQuery, dataServiceContext)
    {
    }

    internal WcfDataServicesDataSourceProvider(DataServiceQuery<TElement> dataServiceQuery)
      : base(dataServiceQuery)
    {
    }
    
    #endregion
  }
}

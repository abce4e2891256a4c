using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Reflection;

namespace Xceed.Silverlight.Data
{
  internal class DataSourceProviderFactory
  {
    internal virtual DataSourceProvider Create(object itemsSource)
    {
      if (itemsSource == null)
      {
        return null;
      }

      // Checks run in order: provider, WCF query, query/context pair, then any enumerable. The
      // pair check must come before the IEnumerable check because an object[] pair is itself
      // enumerable.
      if (itemsSource is DataSourceProvider)
      {
        return (DataSourceProvider)itemsSource;
      }

      if (itemsSource is DataServiceQuery)
      {
        return DataSourceProviderFactory.CreateWcfDataServicesDataSourceProvider((DataServiceQuery)itemsSource, (DataServiceContext)null);
      }

      DataSourceProvider dataSourceProvider;
      if (DataSourceProviderFactory.HandleWcfDataServicesMultiParameters(itemsSource, out dataSourceProvider))
      {
        return dataSourceProvider;
      }

      if (itemsSource is IEnumerable)
      {
        return new ListDataSourceProvider((IEnumerable)itemsSource);
      }

      return null;
    }

    private static WcfDataServicesDataSourceProviderBase<TElement> CreateWcfDataServicesDataSourceProvider<TElement>(
      DataServiceQuery<TElement> dataServiceQuery, System.Data.Services.Client.DataServiceContext dataServiceContext)
    {
      if (dataServiceContext == null)
        return new WcfDataServicesDataSourceProvider<TElement>(dataServiceQuery);

      return new WcfDataServicesDataSourceProvider<TElement>(dataServiceQuery, dataServiceContext);
    }

    private static WcfDataServicesDataSourceProviderBase CreateWcfDataServicesDataSourceProvider(
      DataServiceQuery dataServiceQuery, System.Data.Services.Client.DataServiceContext dataServiceContext)
    {
      if (dataServiceQuery == null)
        throw new ArgumentNullException("dataServiceQuery");

      // In Silverlight, the return type of the DataServiceQuery.Execute method is NOT IEnumerable 
      // (as specified in the documentation).
      // Due to this, we cannot accept this type, so we accept "object" and try to find a 
      // method in this class that will handle the proper argument. The argument's
      // type is IEnumerable<TElement>.
      // We filter on the parameter count and the fact that it is a generic type.

      Type dataQueryType = typeof(DataServiceQuery<>);
      // For a typed DataServiceQuery<T>, the generic overload is found by reflection and invoked
      // with T as the type argument, so the typed provider is built. Otherwise the untyped
      // provider is used.
      dataQueryType = dataQueryType.MakeGenericType(dataServiceQuery.ElementType);
      if (dataQueryType.IsAssignableFrom(dataServiceQuery.GetType()))
      {
        MethodInfo currentMethod = (MethodInfo)MethodInfo.GetCurrentMethod();

        foreach (MethodInfo mi in currentMethod.ReflectedType.GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
        {
          // The lookup matches the first static non-public generic method with this method's name.
          // Adding another generic overload with this name could change which method is picked.
          if (mi.IsGenericMethod && mi.Name == currentMethod.Name)
          {
            MethodInfo m = mi.MakeGenericMethod(dataServiceQuery.ElementType);
            object result = m.Invoke(null, new object[] { dataServiceQuery, dataServiceContext });

            return result as WcfDataServicesDataSourceProviderBase;
          }
        }
      }

      if (dataServiceContext == null)
        return new WcfDataServicesDataSourceProvider(dataServiceQuery);

      return new WcfDataServicesDataSourceProvider(dataServiceQuery, dataServiceContext);
    }

    private static bool HandleWcfDataServicesMultiParameters(object itemsSource, out DataSourceProvider dataSourceProvider)
    {
      dataSourceProvider = null;

      Type itemsSourceType = itemsSource.GetType();

      IEnumerable<object> items = null;

      // This will handle this kind of parameter : (new object[] {WcfDataServicesDataQuery, WcfDataServicesContext})
      if (itemsSourceType.IsArray)
      {
        // Only object[] arrays are taken; typed arrays such as string[] go on to the plain list
        // provider.
        if (typeof(object) == itemsSourceType.GetElementType())
        {
          object[] itemsSourceAsArray = itemsSource as object[];
          items = itemsSourceAsArray;
        }
      }
      else if (typeof(IEnumerable).IsAssignableFrom(itemsSourceType))
      {
        // When we are using the multi-parameters, we also handle IEnumerable<TElement>, where TElement
        // is the "object" type. When this situation happens, we get an object enumerable first.

        // If the itemsSource variable is an enumerable but not a generic one, we "cast" it to avoid dealing with this situation.
        if (itemsSourceType.IsGenericType == false)
        {
          items = ((IEnumerable)itemsSource).Cast<object>();
        }
        else
        {
          // A generic enumerable is considered only if its first type argument is object, for
          // example List<object>.
          if (itemsSourceType.GetGenericArguments().Length > 0 &&
            typeof(object) == itemsSourceType.GetGenericArguments()[0])
          {
            items = itemsSource as IEnumerable<object>;
            if (items == null)
              items = ((IEnumerable)itemsSource).Cast<object>();
          }
        }
      }

      return ((items != null) && (DataSourceProviderFactory.HandleWcfDataServicesMultiParameters(items, out dataSourceProvider)));
    }

    private static bool HandleWcfDataServicesMultiParameters(IEnumerable<object> itemsSource, out DataSourceProvider dataSourceProvider)
    {
      dataSourceProvider = null;

      if (itemsSource == null)
        return false;

      object firstPart = null;
      object secondPart = null;

      var itemsSourceEnumerator = itemsSource.GetEnumerator();
      // Only the first two elements are inspected, so longer sequences whose first two elements
      // are a query and a context are still treated as a pair.
      if (itemsSourceEnumerator.MoveNext())
        firstPart = itemsSourceEnumerator.Current;
      if (itemsSourceEnumerator.MoveNext())
        secondPart = itemsSourceEnumerator.Current;

      // The array could consist of DataServiceQuery / DataServiceContext in any order.
      DataServiceQuery dataSvcQuery = firstPart as DataServiceQuery;
      // The query may come first or second. The context is optional and may be null when it is
      // missing or of another type.
      DataServiceContext dataSvcContext = secondPart as DataServiceContext;

      if (dataSvcQuery == null)
      {
        dataSvcQuery = secondPart as DataServiceQuery;
        dataSvcContext = firstPart as DataServiceContext;
      }

      if (dataSvcQuery != null)
      {
        dataSourceProvider = DataSourceProviderFactory.CreateWcfDataServicesDataSourceProvider(dataSvcQuery, dataSvcContext);
      }

      // False means no query was found, and the caller then wraps the source as an ordinary list.
      return (dataSourceProvider != null);
    }
  }
}

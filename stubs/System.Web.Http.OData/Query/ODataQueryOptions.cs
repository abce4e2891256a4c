// Stand-in for Web API OData's ODataQueryOptions (Microsoft.AspNet.WebApi.OData is not served).
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;

namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// The OData query options of a request ($filter, $orderby, $skip, $top), given to an action
    /// that takes it as a parameter. An option the request does not carry is null.
    /// </summary>
    [ODataQueryParameterBinding]
    public class ODataQueryOptions
    {
        public ODataQueryOptions(HttpRequestMessage request)
        {
            var options = request.GetQueryNameValuePairs()
                .GroupBy(p => p.Key, StringComparer.Ordinal)
                .ToDictionary(g => g.Key, g => g.Last().Value, StringComparer.Ordinal);

            string value;
            if (options.TryGetValue("$filter", out value))
            {
                Filter = new FilterQueryOption(value, request);
            }

            if (options.TryGetValue("$orderby", out value))
            {
                OrderBy = new OrderByQueryOption(value, request);
            }

            if (options.TryGetValue("$skip", out value))
            {
                Skip = new SkipQueryOption(value, request);
            }

            if (options.TryGetValue("$top", out value))
            {
                Top = new TopQueryOption(value, request);
            }
        }

        public FilterQueryOption Filter { get; }

        public OrderByQueryOption OrderBy { get; }

        public SkipQueryOption Skip { get; }

        public TopQueryOption Top { get; }

        /// <summary>Applies filter, order, skip and top, in that order.</summary>
        internal IQueryable ApplyTo(IQueryable query)
        {
            var settings = new ODataQuerySettings();
            if (Filter != null)
            {
                query = Filter.ApplyTo(query, settings);
            }

            if (OrderBy != null)
            {
                query = OrderBy.ApplyTo(query);
            }

            if (Skip != null)
            {
                query = Skip.ApplyTo(query);
            }

            if (Top != null)
            {
                query = Top.ApplyTo(query);
            }

            return query;
        }
    }

    /// <summary>The query options of a request for entities of type <typeparamref name="TEntity"/>.</summary>
    [ODataQueryParameterBinding]
    public class ODataQueryOptions<TEntity> : ODataQueryOptions
    {
        public ODataQueryOptions(HttpRequestMessage request)
            : base(request)
        {
        }
    }

    /// <summary>Binds an <see cref="ODataQueryOptions"/> action parameter from the request's query string.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    internal sealed class ODataQueryParameterBindingAttribute : ParameterBindingAttribute
    {
        public override HttpParameterBinding GetBinding(HttpParameterDescriptor parameter)
        {
            return new ODataQueryParameterBinding(parameter);
        }

        private class ODataQueryParameterBinding : HttpParameterBinding
        {
            public ODataQueryParameterBinding(HttpParameterDescriptor descriptor)
                : base(descriptor)
            {
            }

            public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
            {
                object options;
                try
                {
                    options = Activator.CreateInstance(Descriptor.ParameterType, actionContext.Request);
                }
                catch (System.Reflection.TargetInvocationException exception)
                {
                    // A malformed option answers as the constructor says (400), not as a failed call.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                    throw;
                }

                SetValue(actionContext, options);
                return Task.FromResult(0);
            }
        }
    }
}

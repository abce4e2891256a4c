// Stand-in for Web API OData's query option classes (Microsoft.AspNet.WebApi.OData is not served).
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;

namespace System.Web.Http.OData.Query
{
    /// <summary>Settings for applying query options; the defaults are used.</summary>
    public class ODataQuerySettings
    {
    }

    /// <summary>The $filter option: a boolean expression over the entity's properties.</summary>
    public class FilterQueryOption
    {
        private readonly HttpRequestMessage request;

        internal FilterQueryOption(string rawValue, HttpRequestMessage request)
        {
            RawValue = rawValue;
            this.request = request;
        }

        public string RawValue { get; }

        /// <summary>Adds the filter to the query as a Where over the query's element type.</summary>
        public IQueryable ApplyTo(IQueryable query, ODataQuerySettings querySettings)
        {
            // querySettings is ignored here. Null checks come only from
            // NeedsNullPropagation(query), while Web API OData takes that choice from the
            // settings' HandleNullPropagation.
            var predicate = QueryOptionErrors.Parse(request, () =>
                ODataExpressionParser.ParseFilter(RawValue, query.ElementType, ODataExpressionParser.NeedsNullPropagation(query)));
            return query.Provider.CreateQuery(Expression.Call(
                typeof(Queryable), "Where", new[] { query.ElementType }, query.Expression, Expression.Quote(predicate)));
        }
    }

    /// <summary>The $orderby option: comma separated property paths, each optionally followed by asc or desc.</summary>
    public class OrderByQueryOption
    {
        private readonly string rawValue;
        private readonly HttpRequestMessage request;

        internal OrderByQueryOption(string rawValue, HttpRequestMessage request)
        {
            this.rawValue = rawValue;
            this.request = request;
        }

        public IOrderedQueryable<T> ApplyTo<T>(IQueryable<T> query)
        {
            return (IOrderedQueryable<T>)ApplyTo((IQueryable)query);
        }

        internal IQueryable ApplyTo(IQueryable query)
        {
            var keys = QueryOptionErrors.Parse(request, () =>
                ODataExpressionParser.ParseOrderBy(rawValue, query.ElementType, ODataExpressionParser.NeedsNullPropagation(query)));
            var expression = query.Expression;
            var first = true;
            foreach (var key in keys)
            {
                var method = (first ? "OrderBy" : "ThenBy") + (key.Item2 ? "Descending" : "");
                expression = Expression.Call(typeof(Queryable), method, new[] { query.ElementType, key.Item1.ReturnType }, expression, Expression.Quote(key.Item1));
                first = false;
            }

            return query.Provider.CreateQuery(expression);
        }
    }

    /// <summary>The $skip option: the number of entities to leave out.</summary>
    public class SkipQueryOption
    {
        internal SkipQueryOption(string rawValue, HttpRequestMessage request)
        {
            Value = QueryOptionErrors.ParseCount("$skip", rawValue, request);
        }

        public int Value { get; }

        public IQueryable<T> ApplyTo<T>(IQueryable<T> query, ODataQuerySettings querySettings)
        {
            return query.Skip(Value);
        }

        internal IQueryable ApplyTo(IQueryable query)
        {
            return query.Provider.CreateQuery(Expression.Call(
                typeof(Queryable), "Skip", new[] { query.ElementType }, query.Expression, Expression.Constant(Value)));
        }
    }

    /// <summary>The $top option: the most entities to return.</summary>
    public class TopQueryOption
    {
        internal TopQueryOption(string rawValue, HttpRequestMessage request)
        {
            Value = QueryOptionErrors.ParseCount("$top", rawValue, request);
        }

        public int Value { get; }

        public IQueryable<T> ApplyTo<T>(IQueryable<T> query, ODataQuerySettings querySettings)
        {
            return query.Take(Value);
        }

        internal IQueryable ApplyTo(IQueryable query)
        {
            return query.Provider.CreateQuery(Expression.Call(
                typeof(Queryable), "Take", new[] { query.ElementType }, query.Expression, Expression.Constant(Value)));
        }
    }

    /// <summary>Turns a malformed query option into a 400 Bad Request answer.</summary>
    internal static class QueryOptionErrors
    {
        public static T Parse<T>(HttpRequestMessage request, Func<T> parse)
        {
            try
            {
                return parse();
            }
            catch (ODataParseException e)
            {
                throw new HttpResponseException(request.CreateErrorResponse(HttpStatusCode.BadRequest, e.Message));
            }
        }

        public static int ParseCount(string name, string rawValue, HttpRequestMessage request)
        {
            int value;
            if (!int.TryParse(rawValue, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                throw new HttpResponseException(request.CreateErrorResponse(
                    HttpStatusCode.BadRequest, string.Format("Invalid value '{0}' for {1}: a non-negative integer is expected.", rawValue, name)));
            }

            return value;
        }
    }
}

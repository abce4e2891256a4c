// Stand-in for HttpContrib's HttpResponseMessage.ReadAsObject<T, TResult>: reads the JSON body, written by the
// server with PreserveReferencesHandling.Objects, into TResult; an XML body (the module catalog) into an XElement.
using System.IO;
using System.Net.Http;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace HttpContrib.Http
{
    public static class HttpResponseMessageExtensions
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            // Lists a model fills in its constructor are replaced by the ones the server sent, not added to.
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>
        /// Reads the body of a successful response as TResult, an item of type T or a list of them;
        /// "$id"/"$ref" pairs become shared objects again. An empty body reads as default(TResult); a
        /// failed status throws HttpRequestException.
        /// </summary>
        public static TResult ReadAsObject<T, TResult>(this HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            if (response.Content == null)
            {
                return default(TResult);
            }

            var mediaType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.MediaType;
            if (typeof(TResult) == typeof(XElement) && mediaType != null && mediaType.EndsWith("xml"))
            {
                using (var stream = response.Content.ReadAsStreamAsync().Result)
                {
                    return (TResult)(object)XElement.Load(stream);
                }
            }

            using (var stream = response.Content.ReadAsStreamAsync().Result)
            using (var reader = new JsonTextReader(new StreamReader(stream)))
            {
                return JsonSerializer.Create(settings).Deserialize<TResult>(reader);
            }
        }
    }
}

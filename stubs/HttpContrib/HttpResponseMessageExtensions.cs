// Stand-in for HttpContrib's HttpResponseMessage.ReadAsObject<T, TResult>: reads the JSON body, written by the
// server with PreserveReferencesHandling.Objects, into TResult.
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;

namespace HttpContrib.Http
{
    public static class HttpResponseMessageExtensions
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects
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

            using (var stream = response.Content.ReadAsStreamAsync().Result)
            using (var reader = new JsonTextReader(new StreamReader(stream)))
            {
                return JsonSerializer.Create(settings).Deserialize<TResult>(reader);
            }
        }
    }
}

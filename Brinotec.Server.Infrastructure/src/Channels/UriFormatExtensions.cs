/*
 * Lets a client pick the response format by ending the URI with a mapped segment such as "/json":
 * the segment is removed and the request's Accept header is replaced with the mapped media type.
 * Mappings are built with AddMapping and registered through SetUriExtensionMappings, directly or
 * via the HttpApplication extension. They go into one static table shared by every channel
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brinotec.Infrastructure.Channels
{
    public class UriFormatExtensionMessageChannel :DelegatingHandler
    {
      /// <summary>
      /// Static, so mappings set at startup apply to all instances. It is a plain Dictionary with
      /// no locking, so fill it before requests arrive.
      /// </summary>
      private static readonly Dictionary<string, MediaTypeWithQualityHeaderValue> extensionMappings = new Dictionary<string, MediaTypeWithQualityHeaderValue>();

      public static void SetUriExtensionMappings(IEnumerable<UriExtensionMapping> mappings)
      {
          foreach (var uriExtensionMapping in mappings)
          {
              // A later mapping for the same extension replaces the earlier one. Keys compare
              // case-sensitively, so "JSON" and "json" are separate entries.
              extensionMappings[uriExtensionMapping.Extension] = uriExtensionMapping.MediaType;
          }
      }

      protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
      {
          var extension = request.RequestUri.Segments.LastOrDefault();
          MediaTypeWithQualityHeaderValue mediaType;
          if (extensionMappings.TryGetValue(extension, out mediaType))
          {
              var adjustedUri = request.RequestUri.OriginalString.Replace("/" + extension, "");
              request.RequestUri = new Uri(adjustedUri, UriKind.Absolute);

              request.Headers.Accept.Clear();
              request.Headers.Accept.Add(mediaType);
          }

          return base.SendAsync(request, cancellationToken);
      }
    }

    public class UriExtensionMapping
    {
        public string Extension { get; set; }

        public MediaTypeWithQualityHeaderValue MediaType { get; set; }
    }

    public static class UriFormatExtensions
    {
        public static void SetUriExtensionMappings(this HttpApplication application, IEnumerable<UriExtensionMapping> mappings)
        {
            UriFormatExtensionMessageChannel.SetUriExtensionMappings(mappings);
        }
    }

    public static class UriExtensionMappingExtensions
    {
        public static void AddMapping(this IList<UriExtensionMapping> mappings, string extension, string mediaType)
        {
            mappings.Add(new UriExtensionMapping()
            {
                Extension = extension,
                MediaType = new MediaTypeWithQualityHeaderValue(mediaType)
            });
        }
    }
}

/*
 * Registers for the application/pdf media type and reports that it can read and write any type.
 * WriteToStreamAsync checks its arguments and turns an IQueryable<T> value into a List<T>. It then
 * starts a task that opens a StreamWriter over the response stream and disposes it, which also
 * closes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Brinotec.Infrastructure.Formatters
{
    public class PdfMediaTypeFormatter : MediaTypeFormatter
    {
        private readonly Logger log;

        public PdfMediaTypeFormatter()
        {
            log = LogManager.GetCurrentClassLogger();
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/pdf"));
        }

        public override bool CanReadType(Type type)
        {
            return true;
        }

        public override bool CanWriteType(Type type)
        {
            return true;
        }

        public override Task WriteToStreamAsync(Type type, object value, Stream stream, HttpContent content,
            TransportContext transportContext)
        {
            try
            {
                if (type == null)
                {
                    throw new ArgumentNullException("type");
                }
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }

                // Example: an IQueryable<Order> becomes a List<Order> built from it through the
                // constructor that takes a sequence. This runs the query on the calling thread,
                // before the task starts.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof (IQueryable<>))
                {
                    type = typeof (List<>).MakeGenericType(type.GetGenericArguments());
                    value = Activator.CreateInstance(type, value);
                }

                return Task.Factory.StartNew(() =>
                {
                    using (var writer = new StreamWriter(stream))
                    {
                    }
               });
            }
            catch (Exception exception)
            {
                // Only exceptions raised before the task starts are logged and rethrown here, such
                // as null arguments or a failing query. Failures inside the task surface through
                // the returned task instead.
                log.Error("Serialize Failed", exception);

                throw;
            }
        }
    }
}

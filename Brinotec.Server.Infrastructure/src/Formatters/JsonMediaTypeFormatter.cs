/*
 * Handles application/json and text/json with two Json.NET serializers built once. The writer
 * keeps object references and uses the custom ContractResolver. The reader creates the types named
 * by $type, but only those BrinotecTypesBinder accepts. Reading and writing each run on a task and
 * dispose their stream wrappers, which also closes the underlying stream; the formatter claims
 * every type in both directions.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Brinotec.Infrastructure.Json;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brinotec.Infrastructure.Formatters
{
  public class JsonMediaTypeFormatter : MediaTypeFormatter
  {
    private readonly JsonSerializer readSerializer;
    private readonly JsonSerializer writeSerializer;
    private readonly Logger log;

    public JsonMediaTypeFormatter()
    {
      log = LogManager.GetCurrentClassLogger();
      SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
      SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/json"));

      // PreserveReferencesHandling.Objects writes $id and $ref, so an object reached twice, or
      // through a cycle, is written once and referenced afterwards.
      var writeSetting = new JsonSerializerSettings()
                         {
                           PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                           ContractResolver = new ContractResolver()
                         };

      this.writeSerializer = JsonSerializer.Create(writeSetting);

      // TypeNameHandling.All makes the reader create the type named in each $type property, and
      // the binder decides which names are accepted. Replace builds new collections and objects
      // instead of filling ones the constructor already created.
      var readSetting = new JsonSerializerSettings()
      {
         TypeNameHandling = TypeNameHandling.All,
         SerializationBinder = new BrinotecTypesBinder(),
         ObjectCreationHandling = ObjectCreationHandling.Replace
      };

      this.readSerializer = JsonSerializer.Create(readSetting);
    }

    public override bool CanReadType(Type type)
    {
      return true;
    }

    public override bool CanWriteType(Type type)
    {
      return true;
    }

    public override Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
    {
      return Task.Factory.StartNew(() =>
      {

          using (var sr = new StreamReader(readStream))
          {
              using (var jtr = new JsonTextReader(sr))
              {
                  try
                  {
                      return this.readSerializer.Deserialize(jtr, type);
                  }
                  catch (Exception ex)
                  {
                      // A failed read is logged and returns null, so the action receives a null
                      // argument instead of an error.
                      log.Error("DESERIALIZE FAILED!", ex);
                      return null;
                  }
              }
          }

      });
    }

    public override Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
    {
      try
      {
        if (type == null)
        {
          throw new ArgumentNullException("type");
        }
        if (writeStream == null)
        {
          throw new ArgumentNullException("writeStream");
        }

        // An IQueryable<T> is copied into a List<T> through List's IEnumerable<T> constructor,
        // which runs the query before writing. For example, IQueryable<User> becomes List<User>.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IQueryable<>))
        {
          type = typeof(System.Collections.Generic.List<>).MakeGenericType(type.GetGenericArguments());
          value = Activator.CreateInstance(type, value);
        }



        return Task.Factory.StartNew(() =>
                                     {
                                       using (var sw = new StreamWriter(writeStream))
                                       {
                                         using (var jtw = new JsonTextWriter(sw))
                                         {
                                           try
                                           {
                                             // Errors here are logged, then rethrown, and they
                                             // fault the returned task. The outer catch only sees
                                             // the argument checks and the list copy.
                                             writeSerializer.Serialize(jtw, value);
                                           }
                                           catch (Exception ex)
                                           {
                                             log.Error("SERIALIZE FAILED!", ex);
                                             throw;
                                           }
                                         }
                                       }
                                     });
      }
      catch (Exception ex)
      {
        log.Error("Serialize Failed", ex);
        throw;
      }
    }

    /// <summary>
    /// Binds the type names that a request carries to Brinotec's own types only.
    /// </summary>
    private class BrinotecTypesBinder : DefaultSerializationBinder
    {
      public override Type BindToType(string assemblyName, string typeName)
      {
        // A null assembly name, or one not starting with "Brinotec", is refused. For example, a
        // $type naming an assembly called System is rejected, while one named Brinotec.Common
        // passes on to the default binder.
        if (assemblyName == null || !assemblyName.StartsWith("Brinotec"))
        {
          throw new JsonSerializationException("Type " + typeName + " is not one of Brinotec's.");
        }

        return base.BindToType(assemblyName, typeName);
      }
    }
  }
}

/*
 * Sends a batch of messages as one JSON POST to the host's CommandService for the current
 * division, with identity headers, and returns an observable of the parsed responses. The request
 * starts as soon as Execute is called. Subscribing only attaches a continuation to that pending
 * task, so every subscriber shares the same single request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading.Tasks;
using HttpContrib.Http;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Messages;
using Newtonsoft.Json;

namespace Brinotec.Client.Infrastructure.Messages
{
	[Export(typeof(IMessageService))]
	public class MessageService : IMessageService
	{
		/// <summary>
		/// Auto type names write a type marker for each element of the IMessage array, so concrete
		/// message types can be told apart.
		/// </summary>
		private readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.Auto
		});

		[Import(AllowDefault = true, AllowRecomposition = true)]
		public ApplicationContext AppContext { get; set; }

		public IObservable<List<MessageResponse>> Execute(params IMessage[] messages)
		{
			// Only the scheme, host and port of HostUri are kept, and the trailing slash is
			// trimmed so exactly one slash precedes CommandService.
			var serviceUri = new Uri(AppContext.HostUri, "/").ToString().TrimEnd('/') + "/CommandService" + CreateDivisionQuery();

			var httpClient = new HttpClient(new HttpClientHandler { UseCookies = true, CookieContainer = AppContext.Cookie })
			{
				BaseAddress = new Uri(serviceUri),
				Timeout = new TimeSpan(0, 10, 0)
			};

			httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			var request = new HttpRequestMessage(HttpMethod.Post, httpClient.BaseAddress);
			request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			request.Headers.Add("Server-ID", AppContext.LoggedInFacility.Id);
			request.Headers.Add("User-ID", AppContext.CurrentUser.Id);
			request.Headers.Add("Roles", AppContext.CurrentUser.Roles);
			request.Headers.Add("Session-ID", AppContext.SessionContext.ToString());

			var content = new MemoryStream();

			// Writing into a separate stream and copying it keeps the content stream open when the
			// writer disposal closes its underlying stream.
			using (var js = new MemoryStream())
			using (var sw = new StreamWriter(js))
			using (var writer = new JsonTextWriter(sw))
			{
				serializer.Serialize(writer, messages);
				// Flushing pushes the buffered JSON into js before it is rewound and copied.
				writer.Flush();
				js.Seek(0, SeekOrigin.Begin);
				js.CopyTo(content);
			}

			// Rewinding lets StreamContent send from the first byte.
			content.Seek(0, SeekOrigin.Begin);

			request.Content = new StreamContent(content);
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

			var response = httpClient.SendAsync(request);

			return Observable.Defer(() => Observable.Create<List<MessageResponse>>(observer =>
			{
				response.ContinueWith((t) =>
									  {
										  if (t.IsFaulted || t.IsCanceled)
										  {
											  // A fault passes on the task's AggregateException,
											  // and a cancellation is reported as a
											  // TaskCanceledException.
											  observer.OnError(t.Exception != null ? (Exception)t.Exception : new TaskCanceledException());
											  return;
										  }

										  List<MessageResponse> result;
										  try
										  {
											  // Parse errors go to OnError rather than being
											  // thrown on the continuation's thread.
											  result = t.Result.ReadAsObject<MessageResponse, List<MessageResponse>>();
										  }
										  catch (Exception ex)
										  {
											  observer.OnError(ex);
											  return;
										  }

										  observer.OnNext(result);
										  observer.OnCompleted();
									  });
				// Disposing a subscription does not cancel the request.
				return () => { };
			})).ObserveOnDispatcher();
		}

		private string CreateDivisionQuery()
		{
			// The division ID is appended as it stands, without encoding.
			return "?div=" + AppContext.CurrentDivision.ID;
		}

	}
}

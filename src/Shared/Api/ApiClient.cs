/*
 * Sends HTTP requests to one base URL and turns failures into ApiException. Each call builds the
 * full URI from the base URL, the request route and its query parameters, then creates a new
 * HttpClient through CreateClient, sends the message and reads the response body as text.
 * RequestAsync deserializes a 200 body into the requested type, while PostAsync only checks the
 * status. Any other status raises ApiException carrying the server's message or the status name.
 * Errors during sending and reading are tracked and reported through ApplicationLog, then rethrown
 * as ApiException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using norsaFen.Shared.Runtime;

namespace norsaFen.Shared.Api
{
	/// <summary>
	/// Shape of a JSON error body; only its Message is read, and it becomes the ApiException text.
	/// </summary>
	public class ErrorMessage
	{
		public string Message { get; set; }
	}

	/// <summary>
	/// Sends requests to the web API.
	/// </summary>
	public class ApiClient
	{
		public static TextWriter LogWriter;

		/// <summary>
		/// Optional factory for the handler of each new client; when it is null, a default
		/// HttpClientHandler is used. Either way, the handler's decompression setting is
		/// overwritten afterwards.
		/// </summary>
		public static Func<HttpClientHandler> CreateClientHandler { get; set; }

        /// <summary>
        /// Read each time a client is created, so a change affects only later requests.
        /// </summary>
        public static TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(60.00);


		private readonly string _url;
		private readonly JsonSerializerSettings serializerSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="ApiClient"/> class.
		/// </summary>
		/// <param name="url">Url of the API.</param>
		public ApiClient(string url)
		{
			this._url = url;
			// The camel-case settings apply only to serializing request bodies; responses are
			// deserialized with JsonConvert's defaults.
			this.serializerSettings = new JsonSerializerSettings
			{
				ContractResolver = new CamelCasePropertyNamesContractResolver()
			};
		}

		/// <summary>
		/// Sent as the Login-Token header only when it is not null or empty.
		/// </summary>
		public string AuthenticationToken { get; set; }

		/// <summary>
		/// A new handler and client are made for each request and disposed by the caller's using
		/// block, so header and timeout values are taken fresh every time.
		/// </summary>
		private HttpClient CreateClient()
		{
			var handler = CreateClientHandler == null ? new HttpClientHandler() : CreateClientHandler();
			handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			var client = new HttpClient(handler);
			if (!string.IsNullOrEmpty(this.AuthenticationToken))
			{
				client.DefaultRequestHeaders.Add("Login-Token", this.AuthenticationToken);
			}
			client.Timeout = DefaultTimeout;
			return client;
		}

		/// <summary>
		/// Sends the specified request.
		/// </summary>
		/// <param name="request">request to execute.</param>
		public Task SendAsync(ApiRequest request) => RequestAsync<object>(request);

		/// <summary>
		/// Joins pairs with '&amp;' and escapes only the values; e.g. {a: 1, b: "x y"} gives
		/// "a=1&amp;b=x%20y". A null value yields an empty item in the join, leaving its key out.
		/// </summary>
		private string MakeQuery(Dictionary<string, object> parameters)
		{
			var args =
				parameters.Keys.Select(
					k => {
							var v = parameters[k];
							if (v == null)
							{
								return string.Empty;
							}
							return k + "=" + Uri.EscapeDataString(v.ToString());
					}
				);
			return string.Join("&", args);
		}

		/// <summary>
		/// Sends raw bytes as application/octet-stream using the request's method and route. The
		/// request's Body is ignored, and the response body is logged but not returned.
		/// </summary>
		public async Task PostAsync(ApiRequest request, byte[] data, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				ApplicationLog.Track("Start Post Async");

				// Route "items" and route "/items" both give the base URL + "/items".
				string uri = request.Route.StartsWith("/") ? this._url + request.Route : this._url + '/' + request.Route;

				var query = MakeQuery(request.Parameters);

				if (!string.IsNullOrEmpty(query))
				{
					uri += ("?" + query);
				}

				ApplicationLog.Track(uri);

				using (var message = new HttpRequestMessage(new HttpMethod(request.Method), uri))
				{
					message.Content = new ByteArrayContent(data);
					message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
					using (var client = this.CreateClient())
					{
						string content = string.Empty;
						try
						{
							var response = await client.SendAsync(message, cancellationToken).ConfigureAwait(false);
							// A cancellation that arrives after the response becomes an
							// OperationCanceledException, which the catch below wraps in
							// ApiException.
							if (cancellationToken.IsCancellationRequested)
							{
								cancellationToken.ThrowIfCancellationRequested();
							}

							content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
							ApplicationLog.Track($"Repsponse: {response.RequestMessage}");
							ApplicationLog.Track(content);

							// Only 200 counts as success; 201 or 204, for example, also throw.
							if (response.StatusCode != System.Net.HttpStatusCode.OK)
							{
								// An empty or literal "null" body gives no ErrorMessage, so the
								// status name, e.g. "NotFound", becomes the message.
								var error = (string.IsNullOrEmpty(content) || content == "null") ? null : JsonConvert.DeserializeObject<ErrorMessage>(content);
								ApplicationLog.Track(response.StatusCode.ToString());
								throw new ApiException(error?.Message ?? response.StatusCode.ToString());
							}
						}
						catch (Exception e)
						{
							ApplicationLog.Track(e.Message);

							ApplicationLog.Report(e, new Dictionary<string, string>()
							{
								{ "Route", message.RequestUri.ToString() },
								{ "Response", content }
							});
							// Keeps an existing ApiException and wraps anything else, such as
							// HttpRequestException or a JSON error, with the original kept as the
							// inner exception.
							throw e is ApiException ? e : new ApiException(e.Message, e);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Failures from the inner block are tracked a second time here and then propagate
				// unchanged.
				ApplicationLog.Track(e.Message);
				throw;
			}
		}

		/// <summary>
		/// Serializes Body as camel-case JSON when it is set, sends it, and deserializes a 200 body
		/// into T.
		/// </summary>
		public async Task<T> RequestAsync<T>(ApiRequest request, CancellationToken cancellationToken = default(CancellationToken))
			where T : new()
		{
			try
			{
				ApplicationLog.Track("Start");

				string body = request.Body == null ? null : JsonConvert.SerializeObject(request.Body, this.serializerSettings);

				string uri = request.Route.StartsWith("/") ? this._url + request.Route : this._url + '/' + request.Route;

				var query = MakeQuery(request.Parameters);

				if (!string.IsNullOrEmpty(query))
				{
					uri += ("?" + query);
				}
				ApplicationLog.Track(uri);

				using (var message = new HttpRequestMessage(new HttpMethod(request.Method), uri))
				{
					if (body != null)
					{
						message.Content = new StringContent(body, Encoding.UTF8, "application/json");
					}
					using (var client = this.CreateClient())
					{
						string content = string.Empty;
						try
						{
							var response = await client.SendAsync(message, cancellationToken).ConfigureAwait(false);
							if (cancellationToken.IsCancellationRequested)
							{
								cancellationToken.ThrowIfCancellationRequested();
							}

							content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
							ApplicationLog.Track($"Repsponse: {response.RequestMessage}");

							if (response.StatusCode != System.Net.HttpStatusCode.OK)
							{
								// Bodies starting with '<', such as HTML error pages, are not
								// parsed as JSON, so the status name is used instead.
								var error = (string.IsNullOrEmpty(content) || content == "null" || content.StartsWith("<", StringComparison.InvariantCultureIgnoreCase)) ? null : JsonConvert.DeserializeObject<ErrorMessage>(content);
								ApplicationLog.Track(response.StatusCode.ToString());
								throw new ApiException(error?.Message ?? response.StatusCode.ToString());
							}
							// An empty or "null" body returns default(T), which is null for
							// reference types even though T has a constructor.
							return (!string.IsNullOrEmpty(content) && content != "null") ? JsonConvert.DeserializeObject<T>(content) : default(T);
						}
						catch (Exception e)
						{
							ApplicationLog.Track(e.Message);

							ApplicationLog.Report(e, new Dictionary<string, string>()
							{
								{ "Route", message.RequestUri.ToString() },
								{ "Response", content }
							});
							throw e is ApiException ? e : new ApiException(e.Message, e);
						}
					}
				}
			}
			catch (Exception e)
			{
				ApplicationLog.Track(e.Message);
				throw;
			}
		}
	}
}

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// Synchronous HTTP client bound to one base address. Paths resolve against the base URI
	/// (RFC 3986); a request without any answer leaves Response null and fires onInvalidConnection.
	/// </summary>
	public class SOLNOTECHttp : IDisposable
	{
		public Action<string> onConsole;
		public Action<string, Exception> onException;
		public Action onInvalidConnection;
		public Action onInvalidUri;

		/// <summary>
		/// The last response; null when no answer came.
		/// </summary>
		public HttpResponseMessage Response { get; private set; }

		private readonly CookieContainer cookies;
		private readonly HttpClient client;
		private Uri baseUri;

		/// <summary>
		/// keepSession keeps cookies between requests; acceptSelfSigned accepts any server certificate.
		/// </summary>
		public SOLNOTECHttp(bool keepSession, bool acceptSelfSigned)
		{
			var handler = new HttpClientHandler { UseCookies = keepSession };
			if (keepSession) { handler.CookieContainer = cookies = new CookieContainer(); }
			if (acceptSelfSigned) { handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator; }
			client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
		}

		/// <summary>
		/// Sets the base address; false and onInvalidUri when it is not an absolute http/https URI
		/// with a host. A port above 0 replaces the URI's port; version is only logged.
		/// </summary>
		public bool Link(string url, int port, string version)
		{
			onConsole?.Invoke($"SOLNOTECHttp::Link:{url},port={port},version={version}");
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) || uri.Host == string.Empty)
			{
				onInvalidUri?.Invoke();
				return false;
			}
			baseUri = port > 0 ? new UriBuilder(uri) { Port = port }.Uri : uri;
			return true;
		}

		/// <summary>
		/// Replaces a header sent with every request; an empty value removes it.
		/// </summary>
		public void AddDefaultHeader(string name, string value)
		{
			onConsole?.Invoke($"SOLNOTECHttp::AddDefaultHeader:{name}");
			client.DefaultRequestHeaders.Remove(name);
			if (!string.IsNullOrEmpty(value)) { client.DefaultRequestHeaders.TryAddWithoutValidation(name, value); }
		}

		public T getJSON<T>(string path, int retries)
		{
			return toJSON<T>(@"getJSON", send(HttpMethod.Get, path, null, retries));
		}

		public string getString(string path, int retries)
		{
			return body(@"getString", send(HttpMethod.Get, path, null, retries));
		}

		/// <summary>
		/// PATCH with the body serialized as JSON; returns the deserialized answer.
		/// </summary>
		public T patchJSON<T>(string path, object body, int retries)
		{
			return toJSON<T>(@"patchJSON", send(HttpMethod.Patch, path, () => new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, @"application/json"), retries));
		}

		/// <summary>
		/// POST of a text body (contentType null = application/json) in one attempt; returns the answer body.
		/// </summary>
		public string postString(string path, string body, string contentType, string version)
		{
			onConsole?.Invoke($"SOLNOTECHttp::postString:{path},version={version}");
			return this.body(@"postString", send(HttpMethod.Post, path, () => new StringContent(body ?? string.Empty, Encoding.UTF8, contentType ?? @"application/json"), 1));
		}

		/// <summary>
		/// POST without a body; the answer body is not read.
		/// </summary>
		public void postNoResponse(string path, int retries)
		{
			send(HttpMethod.Post, path, null, retries);
		}

		public void ClearCookies()
		{
			onConsole?.Invoke("SOLNOTECHttp::ClearCookies");
			if (cookies == null) { return; }
			foreach (Cookie cookie in cookies.GetAllCookies()) { cookie.Expired = true; }
		}

		/// <summary>
		/// Adds a cookie for the whole linked host.
		/// </summary>
		public void AddCookie(string name, string value)
		{
			onConsole?.Invoke($"SOLNOTECHttp::AddCookie:{name}");
			try { cookies?.Add(new Uri(baseUri, "/"), new Cookie(name, value, "/")); }
			catch (Exception ex) { onException?.Invoke("SOLNOTECHttp::AddCookie", ex); }
		}

		/// <summary>
		/// "a=b; Path=/" gives (a, b); empty parts when there is no '='.
		/// </summary>
		public static KeyValuePair<string, string> SplitCookie(string setCookie)
		{
			string pair = (setCookie ?? string.Empty).Split(';')[0];
			int at = pair.IndexOf('=');
			if (at < 0) { return new KeyValuePair<string, string>(string.Empty, string.Empty); }
			return new KeyValuePair<string, string>(pair.Substring(0, at).Trim(), pair.Substring(at + 1).Trim());
		}

		public void Dispose()
		{
			onConsole?.Invoke("SOLNOTECHttp::Dispose");
			client.Dispose();
		}

		/// <summary>
		/// Sends up to retries attempts until any HTTP answer comes; null when none did.
		/// </summary>
		private HttpResponseMessage send(HttpMethod method, string path, Func<HttpContent> content, int retries)
		{
			HttpResponseMessage response = null;
			Response = null;
			try
			{
				var uri = new Uri(baseUri, path);
				for (int i = 1; response == null && i <= Math.Max(retries, 1); i++)
				{
					onConsole?.Invoke($"SOLNOTECHttp::send:{method} {uri} ({i}/{retries})");
					try { response = client.Send(new HttpRequestMessage(method, uri) { Content = content?.Invoke() }); }
					catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
					{
						onConsole?.Invoke($"SOLNOTECHttp::send:no answer:{ex.Message}");
					}
				}
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECHttp::send", ex);
				return null;
			}
			Response = response;
			if (response == null) { onInvalidConnection?.Invoke(); }
			else { onConsole?.Invoke($"SOLNOTECHttp::send:{(int)response.StatusCode}"); }
			return response;
		}

		private string body(string caller, HttpResponseMessage response)
		{
			if (response == null) { return string.Empty; }
			try
			{
				using (var reader = new StreamReader(response.Content.ReadAsStream())) { return reader.ReadToEnd(); }
			}
			catch (Exception ex) { onException?.Invoke("SOLNOTECHttp::" + caller, ex); }
			return string.Empty;
		}

		/// <summary>
		/// Deserializes a success answer; default(T) for a missing, failed or empty answer.
		/// </summary>
		private T toJSON<T>(string caller, HttpResponseMessage response)
		{
			if (response == null || !response.IsSuccessStatusCode) { return default(T); }
			string data = body(caller, response);
			if (data.Trim() == string.Empty) { return default(T); }
			try { return JsonConvert.DeserializeObject<T>(data); }
			catch (Exception ex) { onException?.Invoke("SOLNOTECHttp::" + caller, ex); }
			return default(T);
		}
	}
}

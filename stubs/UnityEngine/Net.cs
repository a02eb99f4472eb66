// Stands in for Unity's WWW and WWWForm: real HTTP, made synchronously, with the game's hosts mapped to RANCH_SERVER.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly StringBuilder m_body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_body.Length > 0)
				m_body.Append('&');
			m_body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(m_body.ToString()); } }
	}

	public class WWW
	{
		private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false });
		// This run of the game, named in each request with its game time, which the server stand-in's clock follows
		private static readonly string s_run = Guid.NewGuid().ToString("N");
		private readonly byte[] m_body = Array.Empty<byte>();
		private readonly int m_iFrame = Engine.s_frame;

		public string url { get; }
		// The request is made at once, but it reads as done from the next frame on, as a reply never comes within the frame that asks.
		public bool isDone { get { return Engine.s_frame > m_iFrame; } }
		public string error { get; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		public string text { get { return Encoding.UTF8.GetString(m_body); } }
		public Texture2D texture { get { return Texture2D.FromBytes(m_body, url); } }

		public WWW(string a_url) : this(a_url, null, null) { }
		public WWW(string a_url, WWWForm a_form) : this(a_url, a_form.data, null) { }

		// postData null = GET; otherwise POST, form-urlencoded unless the headers name a content type
		public WWW(string a_url, byte[] a_postData, Dictionary<string, string> a_headers)
		{
			url = a_url;
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(a_postData == null ? HttpMethod.Get : HttpMethod.Post, MapHost(a_url));
				string contentType = "application/x-www-form-urlencoded";
				// a new connection each time: a kept-alive one that the server has closed meanwhile would lose the request
				req.Headers.ConnectionClose = true;
				req.Headers.Add("X-Game-Time", s_run + " " + Time.time.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
				if (a_headers != null)
				{
					foreach (KeyValuePair<string, string> h in a_headers)
					{
						if (h.Value == null)
							continue;
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
							contentType = h.Value;
						else
							req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				if (a_postData != null)
				{
					req.Content = new ByteArrayContent(a_postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using HttpResponseMessage resp = s_client.Send(req);
				// Unity upper-cases the names; a repeated header keeps its last value
				foreach (var h in resp.Headers.Concat(resp.Content.Headers))
					foreach (string v in h.Value)
						responseHeaders[h.Key.ToUpperInvariant()] = v;
				using MemoryStream ms = new MemoryStream();
				resp.Content.ReadAsStream().CopyTo(ms);
				m_body = ms.ToArray();
				if (!resp.IsSuccessStatusCode)
					error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		// the game's server hosts are sent to the stand-in server named by RANCH_SERVER
		private static Uri MapHost(string a_url)
		{
			UriBuilder u = new UriBuilder(a_url);
			if (u.Host == "127.0.0.1" || u.Host == "localhost")
				return u.Uri;
			Uri server = new Uri(Environment.GetEnvironmentVariable("RANCH_SERVER") is string s && s != "" ? s : "http://127.0.0.1:8080");
			u.Scheme = server.Scheme;
			u.Host = server.Host;
			u.Port = server.Port;
			return u.Uri;
		}
	}
}

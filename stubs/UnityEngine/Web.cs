// Stand-in for the Unity engine (not Unity itself): WWW and WWWForm doing real HTTP with HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		/// <summary>
		/// Every request here gives up after 20 seconds and reports "Request timeout"; Unity's WWW
		/// has no timeout of its own.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		volatile bool done;
		string errorText;
		byte[] body;

		public WWW(string url) { Send(new HttpRequestMessage(HttpMethod.Get, url)); }

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			ByteArrayContent content = new ByteArrayContent(form.data);
			content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
			request.Content = content;
			Send(request);
		}

		void Send(HttpRequestMessage request)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.SendAsync(request))
					{
						body = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					errorText = e is TaskCanceledException ? "Request timeout" : "Couldn't connect to server: " + e.Message;
					body = new byte[0];
				}
				done = true;
			});
		}

		public bool isDone { get { return done; } }

		public string error { get { return done ? errorText : null; } }

		public byte[] bytes { get { return done ? body : new byte[0]; } }

		public string text { get { return done ? Encoding.UTF8.GetString(body) : string.Empty; } }

		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	/// <summary>Named by a using line of the scripts; none of its members is called.</summary>
	public sealed class UnityWebRequest { }
}

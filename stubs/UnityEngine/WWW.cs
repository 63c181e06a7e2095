// Engine stand-in: WWW and WWWForm over real HTTP (System.Net.Http), asynchronous so coroutines can wait on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task _task;
		byte[] _bytes = new byte[0];
		string _error;
		volatile bool _done;

		public string url { get; private set; }
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
					if (!request.Headers.TryAddWithoutValidation((string)h.Key, h.Value.ToString()) && request.Content != null)
					{
						request.Content.Headers.Remove((string)h.Key);
						request.Content.Headers.TryAddWithoutValidation((string)h.Key, h.Value.ToString());
					}
			_task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { _error = e.InnerException?.Message ?? e.Message; }
			_done = true;
		}

		// A pending request holds the frame for up to one step of real time, so game time keeps pace
		// with the network: a quick answer lands in the same frame, a silent server lets time run on.
		public bool isDone { get { if (!_done) _task.Wait(TimeSpan.FromSeconds(Engine.Step)); return _done; } }
		/// <summary>
		/// Gives only 0 until the request ends and 1 after, unlike Unity, which reports fractional
		/// download progress in between.
		/// </summary>
		public float progress { get { return _done ? 1f : 0f; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text { get { return _done ? new UTF8Encoding(false).GetString(_bytes) : ""; } }
		/// <summary>
		/// Always a new blank 4 by 4 texture, whatever was downloaded, unlike Unity, which decodes
		/// the downloaded image into it.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(4, 4); } }
		/// <summary>
		/// Does nothing here, so an unfinished request runs on; Unity's Dispose aborts a download
		/// still in progress.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> _files = new List<Tuple<string, byte[], string, string>>();
		readonly string _boundary = "stand-in-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { _files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream")); }

		public Hashtable headers
		{
			get
			{
				return new Hashtable { { "Content-Type", _files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + _boundary + "\"" } };
			}
		}

		public byte[] data
		{
			get
			{
				if (_files.Count == 0)
					return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
				var body = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
				foreach (var f in _fields)
					Write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in _files)
				{
					Write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					body.Write(f.Item2, 0, f.Item2.Length);
					Write("\r\n");
				}
				Write("--" + _boundary + "--\r\n");
				return body.ToArray();
			}
		}
	}
}

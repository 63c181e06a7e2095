// Save server stand-in: the api ServerSyncController.serverAPI calls, keeping key/value saves in memory on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

/// <summary>
/// Form fields: method = getvalue | setvalue, data = {"udid","appid","ver","key"[,"value"]}. Values are
/// kept per app, udid and key (the neighbour registry is the udid "NeighbourShop"). Answers:
/// {"result":"success"[,"data":value]} or {"result":"failure","reason":...}. A request without a
/// form (the game's reachability check) gets a plain success. The stand-in has few players, so an empty
/// neighbour slot answers the café registered first (a real server's 71 slots are all taken).
/// </summary>
public static class SaveServer
{
	static readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();
	static readonly ConcurrentDictionary<string, string> _firstNeighbour = new ConcurrentDictionary<string, string>();
	static HttpListener _listener;

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		Start(port);
		Console.WriteLine("Save server listening on http://127.0.0.1:" + port + "/ (Ctrl+C to stop)");
		// Serves until the process is stopped (Ctrl+C or a signal ends it).
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
	}

	public static void Start(int port)
	{
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		_listener.BeginGetContext(onContext, _listener);
	}

	public static void Stop()
	{
		if (_listener == null) return;
		_listener.Close();
		_listener = null;
		_values.Clear();
		_firstNeighbour.Clear();
	}

	static void onContext(IAsyncResult ar)
	{
		HttpListener listener = (HttpListener)ar.AsyncState;
		HttpListenerContext context;
		try
		{
			context = listener.EndGetContext(ar);
			listener.BeginGetContext(onContext, listener);
		}
		catch (Exception) { return; } // stopped
		string answer;
		try { answer = answerRequest(context.Request); }
		catch (Exception e) { answer = reply("failure", "reason", e.Message); }
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static string answerRequest(HttpListenerRequest request)
	{
		Dictionary<string, string> form = readForm(request);
		if (!form.ContainsKey("method")) return reply("success", null, null);
		Dictionary<string, string> data;
		try { data = JsonSerializer.Deserialize<Dictionary<string, string>>(form.GetValueOrDefault("data", "")); }
		catch (JsonException) { return reply("failure", "reason", "data is not valid JSON"); }
		if (data == null || !data.ContainsKey("udid") || !data.ContainsKey("appid") || !data.ContainsKey("key"))
			return reply("failure", "reason", "udid, appid and key are required");
		string id = data["appid"] + "|" + data["udid"] + "|" + data["key"];
		switch (form["method"])
		{
			case "getvalue":
				return _values.TryGetValue(id, out string value) || data["udid"] == "NeighbourShop" && _firstNeighbour.TryGetValue(data["appid"], out value) ? reply("success", "data", value) : reply("failure", "reason", "no value for key " + data["key"]);
			case "setvalue":
				if (!data.ContainsKey("value")) return reply("failure", "reason", "value is required");
				_values[id] = data["value"];
				if (data["udid"] == "NeighbourShop") _firstNeighbour.TryAdd(data["appid"], data["value"]);
				return reply("success", null, null);
			default:
				return reply("failure", "reason", "unknown method " + form["method"]);
		}
	}

	static string reply(string result, string field, string value)
	{
		Dictionary<string, string> answer = new Dictionary<string, string> { { "result", result } };
		if (field != null) answer[field] = value;
		return JsonSerializer.Serialize(answer);
	}

	/// <summary>
	/// Reads an urlencoded or multipart form body; an empty dictionary when there is none.
	/// </summary>
	static Dictionary<string, string> readForm(HttpListenerRequest request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		if (!request.HasEntityBody) return form;
		string body;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
		string contentType = request.ContentType ?? "";
		int b = contentType.IndexOf("boundary=", StringComparison.Ordinal);
		if (contentType.StartsWith("multipart/form-data") && b >= 0)
		{
			string boundary = "--" + contentType.Substring(b + 9).Trim('"');
			foreach (string part in body.Split(boundary))
			{
				int n = part.IndexOf("name=\"", StringComparison.Ordinal);
				int headersEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (n < 0 || headersEnd < 0) continue;
				string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
				string content = part.Substring(headersEnd + 4);
				form[name] = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content;
			}
			return form;
		}
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}
}

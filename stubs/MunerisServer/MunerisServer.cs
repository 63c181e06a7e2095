// Stand-in for the Muneris server (POST <url>/<namespace>/commands/: logEvents, readMessages, checkAppVersion, getEnvars), on 127.0.0.1. Keeps the events it is sent; answers messages, versions and envars from what it was seeded with (POST /seed or Seed()).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public static class MunerisServer
{
	public const int DefaultPort = 8766;

	/// <summary>Every event entry received through logEvents, oldest first.</summary>
	public static readonly List<JsonNode> Events = new List<JsonNode>();
	/// <summary>Every command method called, oldest first.</summary>
	public static readonly List<string> Methods = new List<string>();

	private static readonly object _gate = new object();
	private static readonly List<JsonObject> _messages = new List<JsonObject>();
	private static JsonObject _version;
	private static JsonNode _envars;
	private static string _appleId = "0";
	private static int _messageIds;
	private static HttpListener _listener;

	/// <summary>Starts listening with nothing seeded and no events, as a fresh server process would.</summary>
	public static void Start( int port )
	{
		Stop();
		Seed( "{\"clear\":true,\"appleId\":\"0\"}" );
		_listener = new HttpListener();
		_listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
		_listener.Start();
		HttpListener listener = _listener;
		new Thread( () => Serve( listener ) ) { IsBackground = true, Name = "MunerisServer" }.Start();
	}

	public static void Stop()
	{
		if( _listener == null )
			return;
		_listener.Close();
		_listener = null;
	}

	/// <summary>
	/// Seeds what later replies hand out, e.g.
	/// {"messages":[{"ty":"c","id":"gift1","subj":"Gift","body":{"credits":10}}],
	///  "version":{"ver":"2.0","critical":true},"appleId":"123","envars":{...}}.
	/// Messages are added to the unread ones; "version":null means no update; "clear":true
	/// first forgets everything, events included.
	/// </summary>
	public static void Seed( string json )
	{
		JsonObject seed = JsonNode.Parse( json ).AsObject();
		lock( _gate )
		{
			if( seed.ContainsKey( "clear" ) && (bool)seed["clear"] )
			{
				Events.Clear();
				Methods.Clear();
				_messages.Clear();
				_version = null;
				_envars = null;
			}
			if( seed["messages"] is JsonArray messages )
			{
				foreach( JsonNode m in messages )
				{
					JsonObject message = m.DeepClone().AsObject();
					if( !message.ContainsKey( "id" ) )
						message["id"] = "msg" + ( ++_messageIds );
					if( !message.ContainsKey( "ty" ) )
						message["ty"] = "t";
					if( !message.ContainsKey( "subj" ) )
						message["subj"] = "";
					if( !message.ContainsKey( "body" ) )
						message["body"] = new JsonObject();
					_messages.Add( message );
				}
			}
			if( seed.ContainsKey( "version" ) )
				_version = seed["version"] == null ? null : seed["version"].DeepClone().AsObject();
			if( seed.ContainsKey( "appleId" ) )
				_appleId = (string)seed["appleId"];
			if( seed.ContainsKey( "envars" ) )
				_envars = seed["envars"] == null ? null : seed["envars"].DeepClone();
		}
	}

	private static void Serve( HttpListener listener )
	{
		while( listener.IsListening )
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch( Exception )
			{
				return;
			}
			string body = new StreamReader( context.Request.InputStream, Encoding.UTF8 ).ReadToEnd();
			string reply;
			int status = 200;
			try
			{
				reply = Handle( context.Request.Url.AbsolutePath, body );
			}
			catch( Exception e )
			{
				status = 400;
				reply = "{\"error\":" + JsonValue.Create( e.Message ).ToJsonString() + "}";
			}
			byte[] bytes = Encoding.UTF8.GetBytes( reply );
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write( bytes, 0, bytes.Length );
			context.Response.Close();
		}
	}

	private static string Handle( string path, string body )
	{
		if( path.EndsWith( "/seed" ) )
		{
			Seed( body );
			return "{}";
		}
		if( path.EndsWith( "/events" ) )
		{
			lock( _gate )
			{
				JsonArray all = new JsonArray();
				foreach( JsonNode e in Events )
					all.Add( e.DeepClone() );
				return all.ToJsonString();
			}
		}
		if( !path.TrimEnd( '/' ).EndsWith( "/commands" ) )
			throw new Exception( "unknown path " + path );

		JsonObject request = JsonNode.Parse( body ).AsObject();
		string method = (string)request["method"];
		JsonObject parameters = request["params"] as JsonObject;
		JsonObject header = request["header"] is JsonObject h ? h.DeepClone().AsObject() : new JsonObject();
		if( !( header["app"] is JsonObject ) )
			header["app"] = new JsonObject();

		JsonObject reply = new JsonObject();
		JsonNode replyParams = null;
		lock( _gate )
		{
			Methods.Add( method );
			header["app"]["appleId"] = _appleId;
			switch( method )
			{
				case "logEvents":
					if( parameters != null && parameters["events"] is JsonArray events )
						foreach( JsonNode e in events )
							Events.Add( e == null ? null : e.DeepClone() );
					replyParams = new JsonObject();
					break;
				case "readMessages":
					List<string> types = new List<string>();
					if( parameters != null && parameters["types"] is JsonArray wanted )
						foreach( JsonNode t in wanted )
							types.Add( (string)t );
					JsonArray read = new JsonArray();
					for( int i = 0; i < _messages.Count; )
					{
						if( types.Contains( (string)_messages[i]["ty"] ) )
						{
							read.Add( _messages[i] );
							_messages.RemoveAt( i );
						}
						else
							i++;
					}
					replyParams = new JsonObject { ["messages"] = read };
					break;
				case "checkAppVersion":
					string current = header["app"] is JsonObject app && app["ver"] != null ? app["ver"].ToString() : null;
					if( _version != null && _version["ver"] != null && _version["ver"].ToString() != current )
					{
						JsonObject update = new JsonObject { ["ver"] = _version["ver"].ToString() };
						if( _version["critical"] != null && (bool)_version["critical"] )
							update["critical"] = true;
						replyParams = update;
					}
					break;
				case "getEnvars":
					if( _envars != null )
						replyParams = _envars.DeepClone();
					break;
			}
		}
		reply["header"] = header;
		if( replyParams != null )
			reply["params"] = replyParams;
		return reply.ToJsonString();
	}
}

// Stand-in for the game's server: an HTTP listener on 127.0.0.1 that routes the game's form posts
// (the path after /mobile/ plus the form field "action") to handlers, keeps the session cookie and
// serves a blank PNG for every image URL it hands out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public partial class CGameServer
{
	public const string NotConnected = "{\"error\":\"not connected\"}";
	private static readonly byte[] s_blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
	private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	// "path|action" -> handler; the path is what follows /mobile/, e.g. "Mobile_Horse|get_stable", "login|"
	private readonly Dictionary<string, Func<CRequest, object>> m_routes = new Dictionary<string, Func<CRequest, object>>();
	private HttpListener m_listener;

	public CServerState State { get; }
	public CServerClock Clock
	{
		get { return State.Clock; }
	}
	public int Port { get; private set; }

	public CGameServer(string a_strCataloguePath = null)
	{
		State = new CServerState(a_strCataloguePath ?? Path.Combine(AppContext.BaseDirectory, "catalogue.json"));
		AddLoginRoutes();
		AddAccountRoutes();
		AddMapRoutes();
		AddFriendRoutes();
		AddHorseRoutes();
		AddSlotRoutes();
		AddShopRoutes();
		AddCompetitionRoutes();
		AddClubHouseRoutes();
	}

	// Each area file fills the table from its own method; one not written yet compiles away
	partial void AddLoginRoutes();
	partial void AddAccountRoutes();
	partial void AddMapRoutes();
	partial void AddFriendRoutes();
	partial void AddHorseRoutes();
	partial void AddSlotRoutes();
	partial void AddShopRoutes();
	partial void AddCompetitionRoutes();
	partial void AddClubHouseRoutes();

	private void Route(string a_strPath, string a_strAction, Func<CRequest, object> a_handler)
	{
		m_routes[a_strPath + "|" + a_strAction] = a_handler;
	}

	// Port 0: a free port
	public void Start(int a_iPort)
	{
		if (a_iPort == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			a_iPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = a_iPort;
		State.BaseUrl = "http://127.0.0.1:" + Port;
		m_listener = new HttpListener();
		m_listener.Prefixes.Add(State.BaseUrl + "/");
		m_listener.Start();
		Task.Run(Listen);
	}

	public void Stop()
	{
		m_listener?.Close();
		m_listener = null;
	}

	private async Task Listen()
	{
		HttpListener listener = m_listener;
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception) when (!listener.IsListening)
			{
				return;
			}
			_ = Task.Run(() => Answer(context));
		}
	}

	private void Answer(HttpListenerContext a_context)
	{
		HttpListenerResponse response = a_context.Response;
		byte[] body;
		if (a_context.Request.Url.AbsolutePath.StartsWith("/img/"))
		{
			body = s_blankPng;
			response.ContentType = "image/png";
		}
		else
		{
			string strForm = new StreamReader(a_context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			object reply;
			CRequest request;
			lock (State)
			{
				request = new CRequest(this, a_context.Request, strForm);
				reply = Dispatch(request);
			}
			if (request.SetCookie != null)
			{
				response.AppendHeader("Set-Cookie", request.SetCookie);
			}
			body = reply is string ? Encoding.UTF8.GetBytes((string)reply) : JsonSerializer.SerializeToUtf8Bytes((JsonNode)reply, s_jsonOptions);
			response.ContentType = "application/json; charset=utf-8";
		}
		response.StatusCode = 200;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}

	private object Dispatch(CRequest a_request)
	{
		if (!m_routes.TryGetValue(a_request.Route, out Func<CRequest, object> handler))
		{
			Console.WriteLine("server: unknown request " + a_request.Route);
			return Error("unknown request " + a_request.Route);
		}
		try
		{
			return handler(a_request);
		}
		catch (CNotConnectedException)
		{
			return NotConnected;
		}
		catch (Exception e)
		{
			Console.WriteLine("server: " + a_request.Route + " failed: " + e);
			return Error(e.Message);
		}
	}

	// --- helpers for the area files ---

	public static JsonObject Error(string a_strMessage)
	{
		return new JsonObject { ["error"] = a_strMessage };
	}

	private static int I(JsonNode a_node, string a_strKey)
	{
		return CServerState.I(a_node, a_strKey);
	}

	private static string S(JsonNode a_node, string a_strKey)
	{
		return CServerState.S(a_node, a_strKey);
	}

	private static JsonArray ToJsonArray<T>(IEnumerable<T> a_items) where T : JsonNode
	{
		return new JsonArray(a_items.ToArray());
	}
}

// Thrown when a request needing a session comes without one: the reply is {"error":"not connected"}
public class CNotConnectedException : Exception
{
}

// One form post: its route, its urlencoded fields and the player its cookie names
public class CRequest
{
	public readonly CGameServer Server;
	public readonly string Route;
	public readonly Dictionary<string, string> Form = new Dictionary<string, string>();
	public readonly CAccount Session;	// null without a valid ranch_sid cookie
	public string SetCookie;

	public CRequest(CGameServer a_server, HttpListenerRequest a_request, string a_strForm)
	{
		Server = a_server;
		foreach (string pair in a_strForm.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int i = pair.IndexOf('=');
			string key = Decode(i < 0 ? pair : pair.Substring(0, i));
			Form[key] = i < 0 ? "" : Decode(pair.Substring(i + 1));
		}
		string path = a_request.Url.AbsolutePath;
		if (path.StartsWith("/2012-08-ranch/"))
		{
			path = path.Substring("/2012-08-ranch".Length);
		}
		path = path.StartsWith("/mobile/") ? path.Substring("/mobile/".Length).TrimEnd('/') : path;
		Route = path + "|" + this["action"];
		string[] time = (a_request.Headers["X-Game-Time"] ?? "").Split(' ');
		if (time.Length == 2 && double.TryParse(time[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
		{
			State.Clock.Follow(time[0], seconds);
		}
		foreach (string cookie in (a_request.Headers["Cookie"] ?? "").Split(';'))
		{
			string[] parts = cookie.Trim().Split('=', 2);
			if (parts.Length == 2 && parts[0] == "ranch_sid" && State.Sessions.TryGetValue(parts[1], out int id))
			{
				Session = State.Accounts[id];
			}
		}
	}

	private static string Decode(string a_str)
	{
		return Uri.UnescapeDataString(a_str.Replace('+', ' '));
	}

	public CServerState State
	{
		get { return Server.State; }
	}

	// The player of the session; without one the request is answered "not connected"
	public CAccount Account
	{
		get { return Session ?? throw new CNotConnectedException(); }
	}

	// A form field, "" when absent
	public string this[string a_strKey]
	{
		get { return Form.TryGetValue(a_strKey, out string value) ? value : ""; }
	}

	public int Int(string a_strKey)
	{
		int.TryParse(this[a_strKey], out int value);
		return value;
	}

	// Opens a session for the player: the reply sets the ranch_sid cookie
	public void StartSession(CAccount a_account)
	{
		string sid = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		State.Sessions[sid] = a_account.Id;
		SetCookie = "ranch_sid=" + sid + "; path=/";
	}
}

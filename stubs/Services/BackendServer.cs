// Stand-in for the two web services the program asks at its start: the killswitch service
// (/go/<config id>/<platform>) and the update service (/educationdownloads/services/update/...). It listens on
// 127.0.0.1 only and answers from its settings file, read anew for each request so an operator's edit applies
// at once: {"killswitch": {reply fields}, "update": {"PatchLevel": "a.b.c", "Url": "..."}}. The program reaches
// it through the setting WWW_HOST_MAP (see README).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class BackendServer : IDisposable
{
	readonly HttpListener listener = new HttpListener ();
	readonly string settingsFile;

	public int Port { get; private set; }

	/// <summary>While this is reset, replies wait, as they would from a slow distant server.</summary>
	public readonly ManualResetEventSlim Replying = new ManualResetEventSlim (true);

	public BackendServer (string settingsFile, int port = 0)
	{
		this.settingsFile = settingsFile;
		Port = port != 0 ? port : FreePort ();
		listener.Prefixes.Add ("http://127.0.0.1:" + Port + "/");
		listener.Start ();
		new Thread (Serve) { IsBackground = true }.Start ();
	}

	static int FreePort ()
	{
		var probe = new System.Net.Sockets.TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		return port;
	}

	/// <summary>The WWW_HOST_MAP value that points the program's two service hosts here.</summary>
	public string HostMap { get { return "service.example=http://127.0.0.1:" + Port + ";education.example=http://127.0.0.1:" + Port; } }

	void Serve ()
	{
		while (listener.IsListening) {
			HttpListenerContext context;
			try {
				context = listener.GetContext ();
			} catch (Exception) {
				return;
			}
			ThreadPool.QueueUserWorkItem (_ => { Replying.Wait (); Answer (context); });
		}
	}

	void Answer (HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		string section = path.StartsWith ("/go/") ? "killswitch" : path.StartsWith ("/educationdownloads/services/update/") ? "update" : null;
		string body = null;
		if (section != null && File.Exists (settingsFile)) {
			using (JsonDocument settings = JsonDocument.Parse (File.ReadAllText (settingsFile)))
				if (settings.RootElement.TryGetProperty (section, out JsonElement reply)) body = reply.GetRawText ();
		}
		context.Response.StatusCode = body == null ? 404 : 200;
		context.Response.Headers["Cache-Control"] = "public, max-age=3600";
		byte[] bytes = Encoding.UTF8.GetBytes (body ?? "{}");
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write (bytes, 0, bytes.Length);
		context.Response.Close ();
	}

	public void Dispose () { listener.Close (); }

	public static void Main (string[] args)
	{
		string settings = args.Length > 0 ? args[0] : "backend.json";
		int port = args.Length > 1 ? int.Parse (args[1]) : 8085;
		using (var server = new BackendServer (Path.GetFullPath (settings), port)) {
			Console.WriteLine ("Serving " + settings + " on http://127.0.0.1:" + server.Port + "/  (WWW_HOST_MAP=\"" + server.HostMap + "\")");
			Thread.Sleep (Timeout.Infinite);
		}
	}
}

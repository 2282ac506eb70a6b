/*
 * Stand-in for the game's web servers: the content server (lists, options.txt, each item's
 * desc.txt, image.jpg, params.txt and bundle) and the sign-in server endpoint (sign-in,
 * guest info, feedback). An HTTP server on 127.0.0.1 that the game reaches as its proxy
 * (http_proxy=http://127.0.0.1:PORT), so each request names the real address:
 *   GET  http://HOST/PATH  -> the file CONTENT/HOST/PATH, or 404;
 *   POST (the endpoint that absoluteSimServerEndPoint.txt names; any address) with the form field
 *        cmd: "purchases" (sign-in) is always refused in the reply format LicenseManager.login
 *        parses ("code<>message", code above 0: failed); "comment" (review feedback) is logged;
 *        anything else ("guestinfo") is logged and answered "0".
 * Usage: dotnet run --project stubs/server -- --content DIR [--port N]   (N 0 or absent: a free port)
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class ContentServer
{
	public const string Refusal = "1<>Sign-in refused: unknown user id or password";

	WebApplication app;
	readonly string content;
	readonly TextWriter log;
	public int Port { get; private set; }

	public ContentServer (string content, TextWriter log)
	{
		this.content = Path.GetFullPath (content);
		this.log = TextWriter.Synchronized (log);
	}

	public static int Main (string[] args)
	{
		string content = null;
		int port = 0;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args [i] == "--content")
				content = args [i + 1];
			else if (args [i] == "--port")
				port = int.Parse (args [i + 1]);
		}
		if (content == null || !Directory.Exists (content)) {
			Console.Error.WriteLine ("usage: Server --content DIR [--port N]");
			return 2;
		}
		ContentServer s = new ContentServer (content, Console.Out);
		s.Start (port);
		Console.WriteLine ("serving " + s.content + " on 127.0.0.1:" + s.Port + "; start the player with http_proxy=http://127.0.0.1:" + s.Port);
		s.app.WaitForShutdownAsync ().Wait ();
		return 0;
	}

	public void Start (int port)
	{
		WebApplicationBuilder b = WebApplication.CreateSlimBuilder ();
		b.Logging.ClearProviders ();
		b.WebHost.UseUrls ("http://127.0.0.1:" + port);
		app = b.Build ();
		app.Run (Answer);
		app.StartAsync ().Wait ();
		string url = app.Services.GetService (typeof(IServer)) is IServer srv
			? srv.Features.Get<IServerAddressesFeature> ().Addresses.First () : null;
		Port = new Uri (url).Port;
	}

	public void Stop ()
	{
		app.StopAsync ().Wait ();
		app.DisposeAsync ().AsTask ().Wait ();
	}

	async Task Answer (HttpContext c)
	{
		HttpRequest r = c.Request;
		string url = "http://" + r.Host.Host + r.Path.Value;
		if (r.Method == "POST") {
			IFormCollection form = r.HasFormContentType ? await r.ReadFormAsync () : new FormCollection (null);
			string cmd = form ["cmd"];
			string reply = "0";
			if (cmd == "purchases") {
				reply = Refusal;
				log.WriteLine ("sign-in " + url + " user=" + form ["user"] + " -> refused");
			} else if (cmd == "comment")
				log.WriteLine ("feedback " + url + " os=" + form ["os"] + " data=" + Uri.UnescapeDataString (form ["data"].ToString ()));
			else
				log.WriteLine ("post " + url + " cmd=" + cmd + " -> 0");
			await c.Response.WriteAsync (reply);
			return;
		}
		string file = Path.Combine (content, r.Host.Host, r.Path.Value.TrimStart ('/'));
		if (!File.Exists (file)) {
			log.WriteLine ("GET " + url + " -> 404");
			c.Response.StatusCode = 404;
			return;
		}
		log.WriteLine ("GET " + url + " -> " + file);
		await c.Response.SendFileAsync (file);
	}
}

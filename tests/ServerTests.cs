using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs the content/sign-in server stand-in makes reachable, each through the game's own classes:
// the game starts with http_proxy pointing at a server started here on a free loopback port, which
// serves a content folder made here.
public class ServerTests : IClassFixture<ServerTests.Site>, IDisposable
{
	// The content folder, laid out as the game asks for it (see README, "Content server"), and the server.
	public class Site : IDisposable
	{
		public readonly string dir = Path.Combine (Path.GetTempPath (), "servertest-" + Path.GetRandomFileName ());
		public readonly StringWriter log = new StringWriter ();
		public readonly ContentServer server;
		public string Base { get { return Path.Combine (dir, "content.test", "rc", "common-v5"); } }

		public Site ()
		{
			Put ("s3.amazonaws.com/zalsabex.mobile1/mobile/contentAndroidServerURL.txt", "http://content.test/rc");
			Put ("content.test/rc/common-v5/options.txt", "showSpecialOffers 1", "showANDPrices 1", "enableFreeModels 1");
			Put ("content.test/rc/common-v5/absoluteSimServerEndPoint.txt", "http://sim.test/endpoint");
			Put ("content.test/rc/common-v5/V299modelsBoatsANDR-V1.txt", "boat.bell47 ModelHelis/Bell47", "heli.racer ModelHelis/Racer");
			Put ("content.test/rc/common-v5/landscapesBoatsANDR-V1.txt", "land.lake Landscapes/Lake");
			Item ("ModelHelis/Bell47", "Bell 47", "A free classic helicopter.", "Free");
			Item ("ModelHelis/Racer", "Racer", "A fast 3D helicopter.", "$2.99");
			Item ("Landscapes/Lake", "Lake", "A lake with a pier.", "$0.99");
			server = new ContentServer (dir, log);
			server.Start (0);
		}

		void Item (string loc, string title, string desc, string price)
		{
			string p = "content.test/rc/common-v5/" + loc + "/";
			Put (p + "desc.txt", title, desc, price);
			Put (p + "image.jpg", "jpeg");
			Put (p + "params.txt", "modelType 0");
			Put (p + "model.unity3d", "bundle " + title);
		}

		public void Put (string path, params string[] lines)
		{
			string f = Path.Combine (dir, path);
			Directory.CreateDirectory (Path.GetDirectoryName (f));
			File.WriteAllLines (f, lines);
		}

		public void Dispose ()
		{
			server.Stop ();
		}
	}

	readonly Site site;
	readonly string oldProxy = Environment.GetEnvironmentVariable ("http_proxy");
	readonly IWebProxy oldWebProxy = WebRequest.DefaultWebProxy;

	public ServerTests (Site site)
	{
		this.site = site;
		string proxy = "http://127.0.0.1:" + site.server.Port;
		Environment.SetEnvironmentVariable ("http_proxy", proxy);
		// WebClient takes the process's proxy once; a player started with http_proxy set gets it from there.
		WebRequest.DefaultWebProxy = new WebProxy (proxy);
	}

	public void Dispose ()
	{
		Environment.SetEnvironmentVariable ("http_proxy", oldProxy);
		WebRequest.DefaultWebProxy = oldWebProxy;
		TestGame.DeleteData ();
	}

	// The store lists the server's items beside the local one, with titles and prices from desc.txt,
	// and options.txt takes effect ("Special Offers" in the menu).
	[Fact]
	public void StoreListsServerItemsBesideLocalOnes ()
	{
		Context ctx = TestGame.StartToMenu (TestGame.NewData ());
		Assert.True (TestGame.Drawn ("Button", "Special Offers"));
		Assert.Equal ("Racer", Item (ctx.modelItems, "heli.racer").title);
		Assert.Equal ("$2.99", Item (ctx.modelItems, "heli.racer").formattedPrice);
		Assert.Equal ("Lake", Item (ctx.landItems, "land.lake").title);

		TestGame.Click ("Model: Trainer Heli");
		Assert.Equal (Context.LEVEL_PURCHASE, Application.loadedLevel);
		string seen = "";
		for (int i = 0; i < 3; i++) {
			seen += " |" + Label (0.06f);
			TestGame.Click ("Next");
		}
		Assert.Contains ("|Trainer Heli", seen);
		Assert.Contains ("|Bell 47", seen);
		Assert.Contains ("|Racer", seen);
		ShowItem ("Racer");
		Assert.True (TestGame.Drawn ("Label", "Status: In Store $2.99"));
		TestGame.Click ("Previous");
		Assert.NotEqual ("Racer", Label (0.06f));
	}

	// "Buy" on a locked server item goes to the billing stand-in, which answers unpaid: the item stays locked.
	[Fact]
	public void UnpaidPurchaseLeavesTheItemLocked ()
	{
		Context ctx = TestGame.StartToMenu (TestGame.NewData ());
		TestGame.Click ("Model: Trainer Heli");
		ShowItem ("Racer");
		failedPurchase = null;
		Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		TestGame.Click ("Buy");
		Prime31.GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		Assert.Equal ("purchase not paid: heli.racer", failedPurchase);
		GameItem racer = Item (ctx.modelItems, "heli.racer");
		Assert.Equal (0, racer.state);
		Assert.Equal (0, racer.orderState);
		Assert.Equal (0, racer.purchasedState);
		Assert.True (TestGame.Drawn ("Label", "Status: In Store $2.99"));
		Assert.True (TestGame.Drawn ("Button", "Buy"));
	}

	// A free server item (options.txt: enableFreeModels 1) is downloaded with its image and parameters,
	// cached under the data folder, and reaches state 8 (ready); Select loads it and returns to the main menu.
	[Fact]
	public void FreeServerItemIsDownloadedAndCached ()
	{
		Context ctx = TestGame.StartToMenu (TestGame.NewData ());
		GameItem bell = Item (ctx.modelItems, "boat.bell47");
		TestGame.Frames (() => bell.state == 8);
		Assert.Equal (8, bell.state);
		Assert.Equal ("bundle Bell 47", File.ReadAllText (Path.Combine (Application.persistentDataPath, "cvboatsver296.boat.bell47.model.unity3d")).Trim ());
		Assert.True (File.Exists (Path.Combine (Application.persistentDataPath, "cvboatsver296.boat.bell47.image.jpg")));
		Assert.Equal (new[] { "modelType 0" }, bell.paramLines);
		Assert.Equal (0, Item (ctx.modelItems, "heli.racer").state);
		Assert.False (File.Exists (Path.Combine (Application.persistentDataPath, "cvboatsver296.heli.racer.model.unity3d")));

		TestGame.Click ("Model: Trainer Heli");
		ShowItem ("Bell 47");
		Assert.True (TestGame.Drawn ("Label", "Status: Ready"));
		TestGame.Click ("Select");
		TestGame.Frames (() => TestGame.Drawn ("Button", "Start"));
		Assert.Equal (Context.LEVEL_MENU, Application.loadedLevel);
		Assert.True (TestGame.Drawn ("Button", "Model: Bell 47"));
	}

	// Sign-in with any name and password is refused by the server and the sign-in screen says so.
	[Fact]
	public void SignInIsRefused ()
	{
		Context ctx = TestGame.StartToMenu (TestGame.NewData ());
		Application.LoadLevel (Context.LEVEL_SIGNIN);
		TestGame.Frames (() => TestGame.Drawn ("Button", "Sign In"));
		GUI.QueueText ("pilot1");
		GUI.QueueText ("secret");
		TestGame.Click ("Sign In");
		Assert.True (TestGame.Drawn ("Label", "Sign-in refused: unknown user id or password"));
		Assert.Equal (0, ctx.membersLogin);
		Assert.Equal ("", PlayerPrefs.GetString ("user", ""));
		Assert.Contains ("sign-in http://sim.test/endpoint user=pilot1 -> refused", site.log.ToString ());
	}

	// The password field shows the password masked, and the password sent is the one edited there:
	// all of it selected and a new one typed over it.
	[Fact]
	public void SignInSendsThePasswordAsEdited ()
	{
		TestGame.StartToMenu (TestGame.NewData ());
		Application.LoadLevel (Context.LEVEL_SIGNIN);
		TestGame.Frames (() => TestGame.Drawn ("Button", "Sign In"));
		GUI.QueueText ("pilot1");
		GUI.QueueText ("secret");
		PlayerLoop.Frame ();
		PlayerLoop.Frame ();
		Assert.Equal ("******", Field ("#1"));

		using (SignInRecorder endpoint = new SignInRecorder ()) {
			string proxy = Environment.GetEnvironmentVariable ("http_proxy");
			Environment.SetEnvironmentVariable ("http_proxy", "http://127.0.0.1:" + endpoint.Port);
			try {
				GUI.QueueText ("pilot1");
				GUI.QueueText ("guess");
				TestGame.Click ("Sign In");
			} finally {
				Environment.SetEnvironmentVariable ("http_proxy", proxy);
			}
			Assert.Contains ("&pwd=guess&", "&" + endpoint.form + "&");
		}
		Assert.True (TestGame.Drawn ("Label", "Sign-in refused: unknown user id or password"));
	}

	// Deleting an imported model in the store keeps the chosen model, which came after it in the list.
	[Fact]
	public void DeletingAnImportedModelKeepsTheChosenOne ()
	{
		string data = TestGame.NewData ();
		TestGame.ImportModel (data, "TestHeli", null);
		Context ctx = TestGame.StartToMenu (data);
		Assert.True (TestGame.Drawn ("Button", "Model: TestHeli"));
		TestGame.Click ("Model: TestHeli");
		ShowItem ("Trainer Heli");
		TestGame.Click ("Select");
		TestGame.Frames (() => TestGame.Drawn ("Button", "Model: Trainer Heli"));

		TestGame.Click ("Model: Trainer Heli");
		ShowItem ("TestHeli");
		TestGame.Click ("Delete");
		TestGame.Frames (() => Label (0.06f) != null);
		Assert.Equal ("Trainer Heli", Label (0.06f));
		Assert.False (Directory.Exists (Path.Combine (data, "TestHeli")));
		TestGame.Click ("Main Menu");
		Assert.True (TestGame.Drawn ("Button", "Model: Trainer Heli"));
		Assert.Equal ("Trainer Heli", ctx.getModelGameItem (ctx.curModel).title);
	}

	// The review prompt's feedback reaches the server; the panel closes and the prompt is disarmed.
	[Fact]
	public void ReviewFeedbackReachesTheServer ()
	{
		string options = Path.Combine (site.Base, "options.txt");
		string[] old = File.ReadAllLines (options);
		File.AppendAllLines (options, new[] { "reviewParams 1 -10 3600" });
		try {
			Scenes.Start (TestGame.NewData ());
			TestGame.Frames (() => TestGame.UIButton ("No") != null);
			TestGame.Click ("No");
			TestGame.Frames (() => TestGame.UIButton ("Submit") != null);
			PlayerLoop.Active<InputField> () [0].text = "too hard to hover";
			TestGame.Click ("Submit");
			Assert.Contains ("feedback http://sim.test/endpoint os=iOS data=too hard to hover", site.log.ToString ());
			Assert.Null (TestGame.UIButton ("Submit"));
			Assert.StartsWith ("0", PlayerPrefs.GetString ("Review1").Trim ());
		} finally {
			File.WriteAllLines (options, old);
		}
	}

	// Steps the store with Next until the item titled title is shown (the store lists only items
	// whose image has arrived).
	static void ShowItem (string title)
	{
		TestGame.Frames (() => {
			if (Label (0.06f) == title)
				return true;
			TestGame.Click ("Next");
			return false;
		});
		Assert.Equal (title, Label (0.06f));
	}

	// The text of the label drawn at the height y (a fraction of the design height).
	static string Label (float y)
	{
		foreach (GUI.Control c in GUI.controls)
			if (c.kind == "Label" && Math.Abs (c.rect.y - Context.getDesignHeight () * y) < 0.5f)
				return c.text;
		return null;
	}

	// The value drawn in the text field named name ("#0" the first one drawn).
	static string Field (string name)
	{
		foreach (GUI.Control c in GUI.controls)
			if (c.kind == "TextField" && c.text == name)
				return c.value;
		return null;
	}

	// An HTTP proxy of the test's own for one sign-in: it gives the endpoint's address, keeps the
	// form posted to the endpoint and refuses the sign-in as the server stand-in does.
	sealed class SignInRecorder : IDisposable
	{
		readonly TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
		public string form;
		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public SignInRecorder ()
		{
			listener.Start ();
			Task.Run (Serve);
		}

		async Task Serve ()
		{
			try {
				while (true) {
					TcpClient c = await listener.AcceptTcpClientAsync ();
					_ = Task.Run (() => Answer (c));
				}
			} catch (Exception) {
			}
		}

		void Answer (TcpClient c)
		{
			using (c) {
				NetworkStream s = c.GetStream ();
				StreamReader r = new StreamReader (s, Encoding.ASCII);
				for (string line; (line = r.ReadLine ()) != null;) {
					int length = 0;
					for (string h; (h = r.ReadLine ()) != null && h != "";)
						if (h.StartsWith ("Content-Length:", StringComparison.OrdinalIgnoreCase))
							length = int.Parse (h.Substring (15).Trim ());
					char[] body = new char[length];
					r.ReadBlock (body, 0, length);
					string reply = "http://sim.test/endpoint";
					if (line.StartsWith ("POST")) {
						form = new string (body);
						reply = ContentServer.Refusal;
					} else if (!line.Contains ("/absoluteSimServerEndPoint.txt "))
						reply = null;
					byte[] head = Encoding.ASCII.GetBytes ((reply == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
						+ "\r\nContent-Length: " + (reply ?? "").Length + "\r\n\r\n" + reply);
					s.Write (head, 0, head.Length);
				}
			}
		}

		public void Dispose ()
		{
			listener.Stop ();
		}
	}

	static GameItem Item (GameItem[] items, string id)
	{
		GameItem gi = GameItem.getItemById (items, id);
		Assert.NotNull (gi);
		return gi;
	}

	// What the billing stand-in's purchase-failed event said last.
	static string failedPurchase;

	static void purchaseFailed (string error, int response)
	{
		failedPurchase = error;
	}
}

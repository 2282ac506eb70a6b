using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class ImportTests : IDisposable
{
	readonly string root = TestGame.NewData (), data;
	readonly Context ctx;

	// The game started as the program starts it, on a data folder of its own, so the job fills
	// the real catalogue; the zips lie in a folder beside it.
	public ImportTests ()
	{
		Directory.CreateDirectory (root);
		ctx = TestGame.StartToMenu (TestGame.NewData ());
		data = Application.persistentDataPath;
	}

	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	[Fact]
	public void ImportedZipIsListedAsAFileModelOfItsType ()
	{
		// One model folder, as a user zips it: params (a heli), the store picture, a model file.
		string zip = Path.Combine (root, "TestHeli.zip");
		using (ZipArchive z = ZipFile.Open (zip, ZipArchiveMode.Create)) {
			z.CreateEntry ("TestHeli/");
			Put (z, "TestHeli/params.txt", "#begin params\nmodelType 0\n#end params\n");
			Put (z, "TestHeli/image.jpg", "\xff\xd8\xff\xd9");
			Put (z, "TestHeli/body.ac", "AC3Db\nOBJECT world\nkids 0\n");
		}

		int before = ctx.modelItems.Length;
		Job job = Import ("file://" + zip);

		Assert.Equal (0f, job.retCode);
		Assert.True (File.Exists (Path.Combine (data, "TestHeli", "params.txt")));
		Assert.False (File.Exists (Path.Combine (data, "TestHeli.zip")));
		Assert.Equal (before + 1, ctx.modelItems.Length);
		GameItem gi = GameItem.getItemById (ctx.modelItems, "TestHeli");
		Assert.Equal ("TestHeli", gi.title);
		Assert.Equal ("Imported model", gi.description);
		Assert.Equal (1f, gi.loadMethod);
		Assert.Equal (Context.M_HELI, gi.mType);
	}

	[Fact]
	public void RejectedDownloadsImportNothing ()
	{
		int before = ctx.modelItems.Length;
		// Neither a .zip nor a .lst: the job stops before it fetches anything.
		File.WriteAllText (Path.Combine (root, "model.txt"), "not a package");
		Assert.Equal (1f, Import ("file://" + Path.Combine (root, "model.txt")).retCode);

		// An entry that would land beside the data folder rejects the whole archive.
		string zip = Path.Combine (root, "Escape.zip");
		using (ZipArchive z = ZipFile.Open (zip, ZipArchiveMode.Create)) {
			Put (z, "Escape/params.txt", "#begin params\nmodelType 0\n#end params\n");
			Put (z, "Escape/image.jpg", "\xff\xd8\xff\xd9");
			Put (z, "../escaped.txt", "outside");
		}
		Import ("file://" + zip);
		Assert.False (File.Exists (Path.Combine (root, "escaped.txt")));
		Assert.False (Directory.Exists (Path.Combine (data, "Escape")));
		Assert.Equal (before, ctx.modelItems.Length);
	}

	// As ImportMenu's Import button starts it, then polls Finish each frame.
	static Job Import (string url)
	{
		Job job = new Job ();
		job.setURL (url);
		job.Start ();
		for (int i = 0; i < 500 && !job.Finish (); i++)
			Thread.Sleep (10);
		return job;
	}

	static void Put (ZipArchive z, string name, string text)
	{
		using (Stream s = z.CreateEntry (name).Open ()) {
			byte[] b = Encoding.Latin1.GetBytes (text);
			s.Write (b, 0, b.Length);
		}
	}
}

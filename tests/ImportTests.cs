using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class ImportTests : IDisposable
{
	readonly string root = TestGame.NewData (), data, oldData = Application.persistentDataPath;
	readonly Context ctx = new Context ();

	// A data folder of its own, and a Context with an empty catalogue for the job to fill.
	public ImportTests ()
	{
		PlayerLoop.Reset ();
		data = Path.Combine (root, "data");
		Directory.CreateDirectory (data);
		Application.persistentDataPath = data;
		Context.setContext (ctx);
		ctx.modelItems = new GameItem[0];
	}

	public void Dispose ()
	{
		Context.setContext (null);
		Application.persistentDataPath = oldData;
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

		Job job = Import ("file://" + zip);

		Assert.Equal (0f, job.retCode);
		Assert.True (File.Exists (Path.Combine (data, "TestHeli", "params.txt")));
		Assert.False (File.Exists (Path.Combine (data, "TestHeli.zip")));
		GameItem gi = Assert.Single (ctx.modelItems);
		Assert.Equal ("TestHeli", gi.title);
		Assert.Equal ("Imported model", gi.description);
		Assert.Equal (1f, gi.loadMethod);
		Assert.Equal (Context.M_HELI, gi.mType);
	}

	[Fact]
	public void RejectedDownloadsImportNothing ()
	{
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
		Assert.Empty (ctx.modelItems);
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

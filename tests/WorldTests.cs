/*
 * The world's parts: colliders fitted to a model's meshes, and course tiles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class WorldTests : IDisposable
{
	readonly string oldDataPath = Application.dataPath;

	public void Dispose ()
	{
		Application.dataPath = oldDataPath;
		TestGame.DeleteData ();
	}

	// An AC3D box: its corners turned by yaw degrees about y and moved to at, each face with its
	// own texture coordinates (so its corners are split into one vertex a face), then its kids.
	static string Box (string name, Vector3 at, Vector3 size, float yaw, int kids)
	{
		Vector3[] v = new Vector3[8];
		for (int i = 0; i < 8; i++)
			v [i] = Quaternion.Euler (0, yaw, 0) * Vector3.Scale (size, new Vector3 ((i & 4) / 4 - 0.5f, (i & 2) / 2 - 0.5f, (i & 1) - 0.5f)) + at;
		return Poly (name, v, new[] { "0 1 3 2", "4 6 7 5", "0 4 5 1", "2 3 7 6", "0 2 6 4", "1 5 7 3" }, kids);
	}

	static string Poly (string name, Vector3[] v, string[] faces, int kids)
	{
		string ac = "OBJECT poly\nname \"" + name + "\"\nnumvert " + v.Length + "\n";
		foreach (Vector3 p in v)
			ac += Num (p.x) + " " + Num (p.y) + " " + Num (p.z) + "\n";
		ac += "numsurf " + faces.Length + "\n";
		for (int f = 0; f < faces.Length; f++) {
			string[] refs = faces [f].Split (' ');
			ac += "SURF 0x10\nmat 0\nrefs " + refs.Length + "\n";
			for (int r = 0; r < refs.Length; r++)
				ac += refs [r] + " " + Num (f * 0.1f + r * 0.02f) + " " + Num (r * 0.25f) + "\n";
		}
		return ac + "kids " + kids + "\n";
	}

	// A child of parent with a mesh of these vertices and triangles, texture coordinates and normals.
	static Transform Part (GameObject parent, Vector3[] v, int[] triangles)
	{
		GameObject go = new GameObject ();
		go.transform.parent = parent.transform;
		Mesh m = new Mesh ();
		m.vertices = v;
		m.triangles = triangles;
		m.uv = new Vector2[v.Length];
		for (int i = 0; i < v.Length; i++)
			m.uv [i] = new Vector2 (i * 0.1f, 1);
		m.RecalculateNormals ();
		go.AddComponent<MeshFilter> ().mesh = m;
		return go.transform;
	}

	static string Num (float f)
	{
		return f.ToString (CultureInfo.InvariantCulture);
	}

	// Each vertex of a mesh: its world position, texture coordinates and world normal.
	static List<float[]> Corners (Transform t)
	{
		Mesh m = t.GetComponent<MeshFilter> ().sharedMesh;
		Vector3[] v = m.vertices;
		Assert.Equal (v.Length, m.uv.Length);
		Assert.Equal (v.Length, m.normals.Length);
		List<float[]> c = new List<float[]> ();
		for (int i = 0; i < v.Length; i++) {
			Vector3 p = t.TransformPoint (v [i]), n = t.TransformDirection (m.normals [i]);
			c.Add (new[] { p.x, p.y, p.z, m.uv [i].x, m.uv [i].y, n.x, n.y, n.z });
		}
		return c;
	}

	// Every corner of now is one of was.
	static void AllAmong (List<float[]> was, List<float[]> now)
	{
		foreach (float[] c in now)
			Assert.True (was.Exists (w => {
				for (int i = 0; i < w.Length; i++)
					if (Math.Abs (w [i] - c [i]) > 1e-3f)
						return false;
				return true;
			}), "corner " + string.Join (" ", c) + " has moved");
	}

	// The colliders of an imported model's colbody are fitted in each mesh's own frame, yet every
	// mesh, and the part nested in it, stays where the file puts it, with its texture coordinates
	// and its normals (a vertex merged from a face's corners keeps one of those faces' values).
	[Fact]
	public void FittedCollidersLeaveTheMeshesWhereTheyWere ()
	{
		PlayerLoop.Reset ();
		string data = TestGame.NewData ();
		string dir = Path.Combine (data, "Hull");
		Directory.CreateDirectory (dir);
		string ac = "AC3Db\nMATERIAL \"grey\" rgb 0.5 0.5 0.5\nOBJECT world\nkids 1\n"
			+ Box ("hull", new Vector3 (0.5f, 0, 0.2f), new Vector3 (1, 0.2f, 0.4f), 30, 1)
			+ Box ("fin", new Vector3 (0.2f, 0.25f, 0.2f), new Vector3 (0.05f, 0.3f, 0.2f), 0, 0);
		foreach (string f in new[] { "body.ac", "fmodel.ac", "colbody.ac" })
			File.WriteAllText (Path.Combine (dir, f), ac);

		GameObject model = ModelControl.createInstanceFromFiles (data, "Hull");
		GameObject shown = new ModelLoader ().parseAC3D (dir + "/", "colbody.ac").createGameObject ();
		foreach (string part in new[] { "hull", "hull/fin" }) {
			Transform fitted = model.transform.Find ("colbody/" + part);
			Assert.NotNull (fitted.GetComponent<BoxCollider> ());
			List<float[]> was = Corners (shown.transform.Find (part)), now = Corners (fitted);
			Assert.True (now.Count < was.Count, part + " merged no vertex");
			AllAmong (was, now);
		}

		// Parts of an object that fits its own colliders keep their places: a triangle placed in
		// its parent whose fitted frame is a half turn about a slanted axis, and a ball (an
		// octahedron) whose fitted frame makes it round enough for a sphere.
		GameObject parent = new GameObject ();
		parent.transform.position = new Vector3 (1, 2, 3);
		Transform tri = Part (parent, new[] { new Vector3 (-1, 0, 0), new Vector3 (1, 0, 0), new Vector3 (0, 0, -0.5f) }, new[] { 0, 1, 2 });
		tri.localPosition = new Vector3 (0.5f, 0, 0);
		tri.localRotation = Quaternion.Euler (0, 90, 0);
		Vector3 c = new Vector3 (0.3f, -0.5f, 0.4f);
		Transform ball = Part (parent, new[] { c + Vector3.right, c + Vector3.left, c + Vector3.up, c + Vector3.down, c + Vector3.forward, c + Vector3.back },
			new[] { 0, 2, 4, 2, 1, 4, 1, 3, 4, 3, 0, 4, 2, 0, 5, 1, 2, 5, 3, 1, 5, 0, 3, 5 });
		List<float[]> triWas = Corners (tri), ballWas = Corners (ball);
		parent.AddComponent<CreateCollider1> ();
		PlayerLoop.Frame ();
		Assert.NotNull (tri.GetComponent<BoxCollider> ());
		Assert.NotNull (ball.GetComponent<SphereCollider> ());
		AllAmong (triWas, Corners (tri));
		AllAmong (ballWas, Corners (ball));
	}

	// Tiles load without the children they do not need: one without "TileObjects" loads, one
	// without "Tile" gives ERR_SIZE, and in car mode one without water or with water but no fluid
	// volume loads. A track whose list sets a scale chains all its tiles at that
	// scale, and its scale and steps read with a decimal point in any culture.
	[Fact]
	public void TilesLoadWithoutTheirOptionalParts ()
	{
		PlayerLoop.Reset ();
		string data = TestGame.NewData ();
		string dir = Path.Combine (data, "Resources", "Tiles");
		Directory.CreateDirectory (dir);
		Application.dataPath = data;
		File.WriteAllText (Path.Combine (dir, "Plain.prefab"), "Tile/Floor1x1sq: MeshRenderer MeshFilter = 1 0.1 1\n");
		File.WriteAllText (Path.Combine (dir, "Bare.prefab"), "TileObjects: MeshRenderer MeshFilter = 1 0.1 1\n");
		File.WriteAllText (Path.Combine (dir, "Wet.prefab"), "Tile/Floor1x1sq: MeshRenderer MeshFilter = 1 0.1 1\nTile/Water: BoxCollider\n");
		File.WriteAllText (Path.Combine (dir, "CustomTrack.txt"), "scale 0.5 0.5 0.5\nLR-Plain\nLR-Plain 0.25\n");

		Assert.Equal (0, new TileObject ("LR-Plain").load ("Tiles"));
		Assert.Equal ((float)TileObject.TileState.ERR_SIZE, new TileObject ("LR-Bare").load ("Tiles"));
		float mode = Context.mTYPE;
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			Context.mTYPE = Context.M_CAR;
			Assert.Equal (0, new TileObject ("LR-Plain").load ("Tiles"));
			Assert.Equal (0, new TileObject ("LR-Wet").load ("Tiles"));
			Context.mTYPE = 0;

			CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
			TileObject track = new TileObject ("LR-CustomTrack");
			Assert.Equal (0, track.load ("Tiles"));
			Vector3 run = track.getExitPos () - track.getEntryPos ();
			Assert.Equal (1, run.x, 3);
			Assert.Equal (0.25f, run.y, 3);
		} finally {
			Context.mTYPE = mode;
			CultureInfo.CurrentCulture = culture;
		}
	}
}

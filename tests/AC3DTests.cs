/*
 * Loads AC3D text through ModelLoader.parseAC3D and checks the materials, the meshes and the node
 * tree that createGameObject builds. Each test first resets PlayerLoop. Two tests write their
 * model into a fresh TestGame.NewData folder.
 */
using System;
using System.IO;
using com.evnero.loaders.ac3d;
using UnityEngine;
using Xunit;

public class AC3DTests : IDisposable
{
	/// <summary>
	/// xUnit builds one instance per test and disposes it afterwards, so this removes the folders
	/// that each test made.
	/// </summary>
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	[Fact]
	public void LoadsMaterialsMeshesAndPivotNodes ()
	{
		PlayerLoop.Reset ();
		string dir = Path.Combine (AppContext.BaseDirectory, "models") + "/";
		AC3DModel model = new ModelLoader ().parseAC3D (dir, "heli.ac");
		Assert.Equal (2, model.materials.Length);
		Assert.Equal (1, model.materials [1].index);
		Assert.Equal (0.3f, model.materials [1].translucency, 3);

		GameObject go = model.createGameObject ();
		Transform blade = go.transform.Find ("rotor_mov/rotor_rot/blade");
		Assert.NotNull (blade);
		// The model's ht table and the built scene share the same GameObject for a named node.
		Assert.Same (blade.parent.gameObject, model.ht ["rotor_rot"]);
		// The pivot marker's 1:2:3 edges put the node at its origin.
		Assert.Equal (0.3f, blade.parent.position.y, 3);

		Mesh cabin = go.transform.Find ("cabin").GetComponent<MeshFilter> ().sharedMesh;
		Assert.Equal (8, cabin.vertexCount);
		// Eight vertices with 36 indices means the twelve triangles share their corners.
		Assert.Equal (36, cabin.triangles.Length);
		Assert.Equal (0.6f, cabin.bounds.size.z, 3);
	}

	// A box of quads keeps all its faces (two triangles each); line surfaces, open (2 refs) or
	// closed (4 refs), make no triangles and do not stop the load.
	[Fact]
	public void QuadsBecomeTwoTrianglesAndLinesAreLeftOut ()
	{
		PlayerLoop.Reset ();
		string ac = "AC3Db\nMATERIAL \"grey\" rgb 0.5 0.5 0.5\nOBJECT world\nkids 1\nOBJECT poly\nname \"box\"\nnumvert 8\n";
		for (int i = 0; i < 8; i++)
			ac += (i & 4) / 4 + " " + (i & 2) / 2 + " " + (i & 1) + "\n";
		string[] surfs = { "10 0 1 3 2", "10 4 6 7 5", "10 0 4 5 1", "10 2 3 7 6", "10 0 2 6 4", "10 1 5 7 3", "12 0 7", "11 0 1 5 4" };
		ac += "numsurf " + surfs.Length + "\n";
		foreach (string s in surfs) {
			string[] refs = s.Split (' ');
			// "10 0 1 3 2" becomes SURF 0x10, mat 0, refs 4, then four "ref 0 0" lines.
			ac += "SURF 0x" + refs [0] + "\nmat 0\nrefs " + (refs.Length - 1) + "\n";
			for (int i = 1; i < refs.Length; i++)
				ac += refs [i] + " 0 0\n";
		}
		string dir = TestGame.NewData () + "/";
		Directory.CreateDirectory (dir);
		// This "kids 0" closes the box, the world's only kid.
		File.WriteAllText (dir + "box.ac", ac + "kids 0\n");

		GameObject go = new ModelLoader ().parseAC3D (dir, "box.ac").createGameObject ();
		Mesh box = go.transform.Find ("box").GetComponent<MeshFilter> ().sharedMesh;
		// Six quads, two triangles each, three indices each; the two line surfaces add none.
		Assert.Equal (6 * 2 * 3, box.triangles.Length);
	}

	// A group's kids are built under the group, inside the model, not at the scene's root.
	[Fact]
	public void NestedObjectsStayUnderTheirGroup ()
	{
		PlayerLoop.Reset ();
		string ac = "AC3Db\nMATERIAL \"grey\" rgb 0.5 0.5 0.5\nOBJECT world\nkids 1\nOBJECT group\nname \"plane\"\nkids 1\n"
			+ "OBJECT poly\nname \"wing\"\nnumvert 3\n0 0 0\n1 0 0\n0 0 1\nnumsurf 1\nSURF 0x10\nmat 0\nrefs 3\n0 0 0\n1 0 0\n2 0 0\nkids 0\n";
		string dir = TestGame.NewData () + "/";
		Directory.CreateDirectory (dir);
		File.WriteAllText (dir + "plane.ac", ac);

		GameObject go = new ModelLoader ().parseAC3D (dir, "plane.ac").createGameObject ();
		Transform wing = go.transform.Find ("plane/wing");
		Assert.NotNull (wing);
		Assert.Equal (3, wing.GetComponent<MeshFilter> ().sharedMesh.vertexCount);
	}
}

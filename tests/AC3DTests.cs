using System;
using System.IO;
using com.evnero.loaders.ac3d;
using UnityEngine;
using Xunit;

public class AC3DTests
{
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
		Assert.Same (blade.parent.gameObject, model.ht ["rotor_rot"]);
		// The pivot marker's 1:2:3 edges put the node at its origin.
		Assert.Equal (0.3f, blade.parent.position.y, 3);

		Mesh cabin = go.transform.Find ("cabin").GetComponent<MeshFilter> ().sharedMesh;
		Assert.Equal (8, cabin.vertexCount);
		Assert.Equal (36, cabin.triangles.Length);
		Assert.Equal (0.6f, cabin.bounds.size.z, 3);
	}
}

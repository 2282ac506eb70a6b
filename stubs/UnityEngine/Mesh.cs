// Stand-in for the Unity engine's Mesh and MeshFilter: real vertices, triangles, uv, sub-meshes and bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Plain arrays hold vertices, uv, normals and one triangle list per sub-mesh, and setting
	/// vertices recomputes bounds.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		readonly List<int[]> subMeshes = new List<int[]> { new int[0] };
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Bounds bounds;

		public Vector3[] vertices {
			get { return (Vector3[])verts.Clone (); }
			set { verts = (Vector3[])value.Clone (); RecalculateBounds (); }
		}
		public int vertexCount { get { return verts.Length; } }

		// All sub-meshes' triangles, one after the other; setting them makes one sub-mesh.
		public int[] triangles {
			get {
				var all = new List<int> ();
				foreach (int[] t in subMeshes)
					all.AddRange (t);
				return all.ToArray ();
			}
			set {
				subMeshes.Clear ();
				subMeshes.Add ((int[])value.Clone ());
			}
		}
		public int subMeshCount {
			get { return subMeshes.Count; }
			set {
				while (subMeshes.Count > value)
					subMeshes.RemoveAt (subMeshes.Count - 1);
				while (subMeshes.Count < value)
					subMeshes.Add (new int[0]);
			}
		}
		public void SetTriangles (int[] tris, int subMesh) { subMeshes [subMesh] = (int[])tris.Clone (); }

		public void RecalculateBounds ()
		{
			if (verts.Length == 0) {
				bounds = new Bounds ();
				return;
			}
			Bounds b = new Bounds (verts [0], Vector3.zero);
			foreach (Vector3 v in verts)
				b.Encapsulate (v);
			bounds = b;
		}

		/// <summary>
		/// Does nothing here, while Unity reorders the mesh data for rendering.
		/// </summary>
		public void Optimize () { }

		public void RecalculateNormals ()
		{
			Vector3[] n = new Vector3[verts.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 f = Vector3.Cross (verts [t [i + 1]] - verts [t [i]], verts [t [i + 2]] - verts [t [i]]);
				n [t [i]] += f;
				n [t [i + 1]] += f;
				n [t [i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++)
				n [i].Normalize ();
			normals = n;
		}

		// One mesh of all the given meshes, each moved by its matrix.
		public void CombineMeshes (CombineInstance[] combine)
		{
			var v = new List<Vector3> ();
			var uvs = new List<Vector2> ();
			var tris = new List<int> ();
			foreach (CombineInstance ci in combine) {
				if (ci.mesh == null)
					continue;
				int start = v.Count;
				foreach (Vector3 p in ci.mesh.verts)
					v.Add (ci.transform.MultiplyPoint3x4 (p));
				uvs.AddRange (ci.mesh.uv);
				foreach (int i in ci.mesh.triangles)
					tris.Add (start + i);
			}
			vertices = v.ToArray ();
			uv = uvs.ToArray ();
			triangles = tris.ToArray ();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, while Unity gives each filter its own copy on first
		/// read.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
}

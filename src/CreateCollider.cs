/*
 * Fits a primitive collider to each mesh in a transform hierarchy, children before parents.
 * Vertices whose positions print alike are merged first. The mesh then either gets a sphere
 * outright, or an orthonormal frame is built from its two most distant vertices and the vertex
 * farthest from the line between them. Its vertices are rewritten in that frame, a sphere or box
 * is added, and setFrame moves the transform to match. X, Y, Z and O carry the frame between
 * steps; X1 to Z2 keep endpoints for debug lines.
 */
using UnityEngine;
using System.Collections;

public class CreateCollider
{
	public Vector3 X1;
	public Vector3 X2;
	public Vector3 Y1;
	public Vector3 Y2;
	public Vector3 Z1;

	public Vector3 Z2;
	private Vector3 X;

	private Vector3 Y;

	private Vector3 Z;

	// The location to be transformed
	private Vector3 O;

	void Update () 
	{
		Debug.DrawLine(Z1,Z2,Color.blue);
		Debug.DrawLine(Y1,Y2,Color.yellow);
		Debug.DrawLine(X1,X2,Color.red);
	}

	/// <summary>
	/// Children are fitted before t itself, so setFrame on t then shifts children that already
	/// carry their own frames.
	/// </summary>
	public void addColliders(Transform t)
	{
		for(int k=0;k<t.childCount;k++){
			addColliders(t.GetChild(k));
		}
		cleanMesh(t);
		createColFromBlob(t);
	}

	public void cleanMesh(Transform t)
	{
		MeshFilter meshF = t.gameObject.GetComponent<MeshFilter>();
		if(meshF == null) return;
		// MeshFilter.mesh gives this object its own mesh instance, so the edits below leave a
		// shared mesh asset alone.
		Mesh ms = meshF.mesh;
		if(ms == null) return;
		// find duplicate and replace vertex and triangle indexes
		Hashtable hash = new Hashtable();
		Hashtable hashTr = new Hashtable();

		Vector3[] vc = ms.vertices;
		for(int k=0;k<vc.Length;k++){
			// Positions are keyed by x, y and z formatted as text, so vertices merge only when all
			// three print the same; hashTr keeps the position of each original index.
			hash[""+vc[k].x+" "+vc[k].y+" "+vc[k].z]= vc[k];
			hashTr[""+k]=vc[k];
		}
		if(hash.Count == vc.Length) return;
		Vector3[] newVc;
		// The merged order is whatever order the Hashtable yields its values in, so new indices
		// bear no relation to old ones.
		ArrayList arry = new ArrayList(hash.Values);
		newVc =new Vector3[arry.Count];
		for(int k=0;k<newVc.Length;k++){
			newVc[k]=(Vector3)arry[k];
		}
		hash.Clear();
		// hash now maps each position key to its new index; for vertices A, B, A, both copies of A
		// map to one of two new indices.
		for(int k=0;k<newVc.Length;k++){
			hash[""+newVc[k].x+" "+newVc[k].y+" "+newVc[k].z]=k;
		}
		// Texture coordinates and normals follow their vertex to its merged index; as with the
		// positions, a later duplicate's values are kept.
		Vector2[] uv = ms.uv;
		Vector3[] nm = ms.normals;
		Vector2[] newUv = new Vector2[uv.Length > 0 ? newVc.Length : 0];
		Vector3[] newNm = new Vector3[nm.Length > 0 ? newVc.Length : 0];
		for(int k=0;k<vc.Length;k++){
			int n = (int)hash[""+vc[k].x+" "+vc[k].y+" "+vc[k].z];
			if(uv.Length > 0) newUv[n] = uv[k];
			if(nm.Length > 0) newNm[n] = nm[k];
		}
		
		Vector3 v;
		int[] tr = ms.triangles;
		for(int k=0;k<tr.Length;k++){
			v = (Vector3)hashTr[""+tr[k]];
			tr[k]=(int)hash[""+v.x+" "+v.y+" "+v.z];
		}
		// Triangles are set before the shorter vertex array because Unity rejects vertices that
		// the current triangles index past.
		ms.triangles = tr;
		ms.vertices=newVc;
		ms.uv=newUv;
		ms.normals=newNm;
		ms.RecalculateBounds();
	}


	public int getVertCount(Transform t)
	{
		MeshFilter meshF = t.gameObject.GetComponent<MeshFilter>();
		if(meshF == null) return 0;
		Mesh ms = meshF.mesh;
		if(ms == null) return 0;
		return ms.vertexCount;
	}

	public void createBoxCollider(Transform t)
	{
		MeshFilter meshF = t.gameObject.GetComponent<MeshFilter>();
		if(meshF == null) return;
		Mesh ms = meshF.mesh;
		if(ms == null) return;
		// A BoxCollider added to an object with a mesh sizes itself from the mesh bounds, hence
		// the refresh first.
		ms.RecalculateBounds();
		
		BoxCollider col = t.gameObject.AddComponent<BoxCollider>();
		Vector3 scale = col.size;
		scale*=1.00f;
		// Extents at or below zero, as for a flat quad, become 0.001 so every axis stays positive.
		if(scale.x <= 0)scale.x = 0.001f;
		if(scale.y <= 0)scale.y = 0.001f; 
		if(scale.z <= 0)scale.z = 0.001f;
		col.size = scale;
	}

	/// <summary>
	/// Returns -1 for no mesh, fewer than 3 vertices or a non-finite first transformed vertex, and
	/// 0 after adding a box aligned to a frame at vertex 0.
	/// </summary>
	public int createColFromBox(Transform t)
	{
		MeshFilter meshF = t.gameObject.GetComponent<MeshFilter>();
		if(meshF == null) return -1;
		Mesh ms = meshF.mesh;
		if(ms == null) return -1;
		// get center of mass
		Vector3 cm = new Vector3();
		if(ms.vertexCount < 3) return -1;
		int count = ms.vertices.Length;
		float[] dist = new float[count];
		int[] index = new int[count];
		// find the farther point // sort bubble
		for(int k=0;k<count;k++){
			cm+=ms.vertices[k];
			dist[k]= (ms.vertices[k]-ms.vertices[0]).magnitude;
			index[k]=k;
	
		}
		cm*=1/count;
		float aux = 0f;
		int iaux = 0;
		// Exchange sort into ascending distance, carrying indices; index[0] stays 0 because its
		// distance is 0, and index[1] and index[2] are the nearest other vertices.
		for(int k=0;k<count;k++){
			for(int l =k;l<count;l++){
				if(dist[k]>dist[l]){
					aux = dist[k];
					dist[k]=dist[l];
					dist[l]=aux;
					iaux = index[k];
					index[k]=index[l];
					index[l]=iaux;
				}
			}
		}
		Matrix4x4 matrix = new Matrix4x4();
		Y=ms.vertices[index[1]]-ms.vertices[index[0]];
		Z=ms.vertices[index[2]]-ms.vertices[index[0]];
		Y.Normalize();
		Z.Normalize();
		// Y×Z and then Y×X give perpendicular axes even when the two edges are not at right
		// angles.
		X = Vector3.Cross(Y,Z);
		X.Normalize();
		Z = Vector3.Cross(Y,X);
		Z.Normalize();
		O = ms.vertices[index[0]];
		X.Normalize();
		Y.Normalize();
		Z.Normalize();
		X1=X;
		Y1=Y;
		Z1=Z;
		X=Y1;
		Y=X1;
		Z=Z1;
			
		X1=O;X2=O+X;
		Y1=O;Y2=O+Y;
		Z1=O;Z2=O+Z;
		// The columns are the axes and origin, so the matrix maps frame coordinates to mesh-local
		// ones and its inverse maps back.
		matrix.m00 = X.x;
		matrix.m01 = Y.x;
		matrix.m02 = Z.x;
		matrix.m03 = O.x;
		matrix.m10 = X.y;
		matrix.m11 = Y.y;
		matrix.m12 = Z.y;
		matrix.m13 = O.y;
		matrix.m20 = X.z;
		matrix.m21 = Y.z;
		matrix.m22 = Z.z;
		matrix.m23 = O.z;
		matrix.m30 = 0;
		matrix.m31 = 0;
		matrix.m32 = 0;
		matrix.m33 = 1;
		cm = matrix.GetColumn(3);
		Quaternion quat = QuaternionFromMatrix(matrix);
		
		// inverse translate
		Matrix4x4 inv = matrix.inverse;
		Vector3[] newVc = ms.vertices;
		for(int k=0;k<newVc.Length;k++){
			// Moves vertices into the fitted frame so the box is axis-aligned there; setFrame then
			// moves the transform by the frame's position and rotation.
			newVc[k]=inv.MultiplyPoint(newVc[k]);
			// Only vertex 0 is checked; on failure the method returns before ms.vertices is
			// assigned, so the mesh keeps its old vertices.
			if(k == 0 && checkInf(newVc[0])){
				Debug.Log("Bad Inverted matrix: "+t.name+" "+newVc[k]);
				return -1;;
			}
		}
		ms.vertices=newVc;
		ms.RecalculateBounds();

		BoxCollider col = t.gameObject.AddComponent<BoxCollider>();
		Vector3 scale = col.size;
		scale*=1.00f;
		if(scale.x <= 0)scale.x = 0.001f;
		if(scale.y <= 0)scale.y = 0.001f; 
		if(scale.z <= 0)scale.z = 0.001f;
		col.size = scale;
		setFrame(t, ms, matrix, inv, quat);
		return 0;
	}

	public int createColFromBlob(Transform t)
	{
		MeshFilter meshF = t.gameObject.GetComponent<MeshFilter>();
		if(meshF == null) return -1;
		Mesh ms = meshF.mesh;
		if(ms == null) return -1;
		Debug.Log(t.gameObject.name+"----ms.vertexCount "+ms.vertexCount);
		// get center of mass
		Vector3 cm = new Vector3();
		if(ms.vertexCount < 3) return -1;

		ms.RecalculateBounds();
		
		Vector3 v  = ms.bounds.size;
	
		// Tolerance is 0.033 of the summed sides: for bounds 1, 1, 1.05 it is 0.33 × 3.05 × 0.1 ≈
		// 0.1, every difference is at most 0.05, and with over 50 vertices a sphere is added with
		// no frame change.
		float distance = 0.33f*(v.x+v.y+v.z)*0.1f;
			
		if(Mathf.Abs(v.x - v.y) < distance && Mathf.Abs(v.x - v.z) < distance && Mathf.Abs(v.y - v.z) < distance && ms.vertexCount > 50){
			SphereCollider col = t.gameObject.AddComponent<SphereCollider>();
			return 0;
		}
		int count = ms.vertices.Length;
		float dist = 0;
		float dist1 = 0;
		int index1 = 0;
		int index2 = 0;
		// find the farther points
		for(int k=0;k<count;k++){
			cm+=ms.vertices[k];
			for(int l =0;l<count;l++){	
				dist1= (ms.vertices[k]-ms.vertices[l]).magnitude;
				if(dist1>dist){
					index1 = k;
					index2 = l;	
					dist = dist1;
				}
			}
		}
		cm*=1f/count;
		
		// Each end is replaced by the mean of vertices near it; cgPointCount must be read right
		// after each call since the next one overwrites it.
		Vector3 v1 = findCG(ms.vertices,ms.vertices[index1],cm);
		int count1 = cgPointCount;
		Vector3 v2 = findCG(ms.vertices,ms.vertices[index2],cm);
		int count2 = cgPointCount;
		
		X1=v1;
		X2=v2;
		Y1=ms.vertices[index1];
		Y2=ms.vertices[index2];
		
		Vector3 v0 = ms.vertices[index1];
				
		Y=(v1-v2);
		v0=v1;
		Y.Normalize();
		float maxDist = 0;
		int i0 = 0;
		for(int k=0;k<count;k++){
			Vector3 v4 = ProjectPointOnLine(v0,Y,ms.vertices[k]);
			if(maxDist < (v4-ms.vertices[k]).magnitude){
				maxDist = (v4-ms.vertices[k]).magnitude;
				i0 = k;
			}
		}
		Vector3 v3=ms.vertices[i0];
		Y1=Vector3.zero;
		Y1=v3;
		// When the ends hold unequal counts, v3 moves to the cluster mean around it unless that
		// mean coincides with an end's mean.
		if(count1 != count2){
			Vector3 v6 = findCG(ms.vertices,v3,cm);
			if(v6==v1) v6=v3;
			if(v6==v2) v6=v3;
			v3=v6;
			Z1=Vector3.zero;
			Z1=v3;
		}
		
		Z1=v3;
		Z2=ProjectPointOnLine(v0,Y,v3);
		
		Z=(v3-ProjectPointOnLine(v0,Y,v3));
		Z.Normalize();
	
		X = Vector3.Cross(Y,Z);
		X.Normalize();


		X1=O;X2=O+X;
		Y1=O;Y2=O+Y;
		Z1=O;Z2=O+Z;
			
		Matrix4x4 matrix = new Matrix4x4();
		matrix.m00 = X.x;
		matrix.m01 = Y.x;
		matrix.m02 = Z.x;
		matrix.m03 = O.x;
		matrix.m10 = X.y;
		matrix.m11 = Y.y;
		matrix.m12 = Z.y;
		matrix.m13 = O.y;
		matrix.m20 = X.z;
		matrix.m21 = Y.z;
		matrix.m22 = Z.z;
		matrix.m23 = O.z;
		matrix.m30 = 0;
		matrix.m31 = 0;
		matrix.m32 = 0;
		matrix.m33 = 1;
		cm = matrix.GetColumn(3);
		Quaternion quat = QuaternionFromMatrix(matrix);
		
		// inverse translate
		Matrix4x4 inv = matrix.inverse;
		Vector3[] newVc = ms.vertices;
		for(int k=0;k<newVc.Length;k++){
			newVc[k]=inv.MultiplyPoint(newVc[k]);
			if(k == 0 && checkInf(newVc[0])){
				Debug.Log("Bad Inverted matrix: "+t.name+" "+newVc[k]);
				return -1;;
			}
		}
		ms.vertices=newVc;
		ms.RecalculateBounds();
		
		// Measured again in the fitted frame: a near-cube, now with no vertex-count limit, gets a
		// sphere at 0.8 of its fitted radius, anything else a box.
		v  = ms.bounds.size;
	
		distance = 0.33f*(v.x+v.y+v.z)*0.1f;
			
		if(Mathf.Abs(v.x - v.y) < distance && Mathf.Abs(v.x - v.z) < distance && Mathf.Abs(v.y - v.z) < distance){
			SphereCollider col = t.gameObject.AddComponent<SphereCollider>();
			col.radius = col.radius * 0.8f;
			setFrame(t, ms, matrix, inv, quat);
			return 0;
		}
		BoxCollider col1 = t.gameObject.AddComponent<BoxCollider>();
		Vector3 scale = col1.size;
		scale*=1.00f;
		if(scale.x <= 0)scale.x = 0.001f;
		if(scale.y <= 0)scale.y = 0.001f; 
		if(scale.z <= 0)scale.z = 0.001f;
		col1.size = scale;
		setFrame(t, ms, matrix, inv, quat);
		return 0;
	}

	/// <summary>
	/// Puts t into the fitted frame whose inverse, inv, its vertices went through: the normals turn with
	/// the vertices, t's own placement is composed with the frame, and t's children are moved back
	/// by the frame's inverse, so that the mesh and its children stay where they were.
	/// </summary>
	void setFrame(Transform t, Mesh ms, Matrix4x4 matrix, Matrix4x4 inv, Quaternion quat)
	{
		Vector3[] nm = ms.normals;
		for(int k=0;k<nm.Length;k++){
			nm[k]=inv.MultiplyVector(nm[k]);
		}
		ms.normals=nm;
		// Iterating a Transform yields only its direct children.
		foreach(Transform c in t){
			c.localPosition = inv.MultiplyPoint(c.localPosition);
			c.localRotation = Quaternion.Inverse(quat)*c.localRotation;
		}
		t.position = t.TransformPoint(matrix.MultiplyPoint(new Vector3(0,0,0)));
		t.rotation = t.rotation*quat;
	}

	bool checkInf(Quaternion pos){
		bool ret = false;
		if(double.IsInfinity(pos.x)){
			ret = true;
		}
		if(double.IsInfinity(pos.y)){
			ret = true;
		}
		if(double.IsInfinity(pos.z)){
			ret = true;
		}
		if(double.IsInfinity(pos.w)){
			ret = true;
		}
		if(double.IsNaN(pos.x)){
			ret = true;
		}
		if(double.IsNaN(pos.y)){
			ret = true;
		}
		if(double.IsNaN(pos.z)){
			ret = true;
		}
		if(double.IsNaN(pos.w)){
			ret = true;
		}
		return ret;
	}
	/// <summary>
	/// True when any component is infinite or NaN.
	/// </summary>
	bool checkInf(Vector3 pos){
		if(double.IsInfinity(pos.x)){
			return true;
		}
		if(double.IsInfinity(pos.y)){
			return true;
		}
		if(double.IsInfinity(pos.z)){
			return true;
		}
		if(double.IsNaN(pos.x)){
			return true;
		}
		if(double.IsNaN(pos.y)){
			return true;
		}
		if(double.IsNaN(pos.z)){
			return true;
		}
		return false;
	}
	private int cgPointCount = 0;
	/// <summary>
	/// Averages the points of v strictly closer to fv than tv is, counting them in cgPointCount;
	/// with none it returns fv. For fv at the origin and tv at (2,0,0), only points within 2 of the
	/// origin count.
	/// </summary>
	Vector3 findCG(Vector3[] v,Vector3 fv,Vector3 tv)
	{
		int count = v.Length;
		float dist = 0;
		float dist1 = (fv-tv).magnitude;
		
		int count1 = 0;
		cgPointCount = 0;
		Vector3 vr= new Vector3();
		for(int k=0;k<count;k++){
			
			dist= (v[k]-fv).magnitude;
			if(dist<dist1){
				vr+=v[k]-tv;
				count1 ++;
			}
		}
		cgPointCount = count1;
		if(count1 == 0) return fv;
		vr*=1f/count1;
		return vr+tv;
	}





	/// <summary>
	/// Foot of the perpendicular, valid for a unit lineVec: from (0,0,0) along (1,0,0), point
	/// (3,4,0) projects to (3,0,0).
	/// </summary>
	public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
	{
		//get vector from point on line to point in space
		Vector3 linePointToPoint = point - linePoint;
		
		float t = Vector3.Dot(linePointToPoint, lineVec);
		
		return linePoint + lineVec * t;
	}







	/// <summary>
	/// The rotation of a pure rotation matrix, from its z (forward) and y (up) columns; signs taken
	/// from the antisymmetric terms, which vanish in a half turn, would lose the turn's axis.
	/// </summary>
	public static Quaternion QuaternionFromMatrix(Matrix4x4 m) { 
		return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
	} 
}

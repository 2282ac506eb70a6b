// ac3d model format is here http://www.inivis.com/ac3d/man/ac3dfileformat.html
using UnityEngine;
using com.evnero.util;

namespace com.evnero.loaders.ac3d
{
    using System;
    using System.Collections;

	/// <summary>
	/// Turns a parsed AC3D model into a Unity GameObject tree: the header, the root object and the
	/// material list are filled in from outside, then createGameObject builds one GameObject per
	/// AC3D object and reorganizes the tree using naming conventions. An object named "X.XYZObject"
	/// is a four-vertex marker whose corner and arms give a local frame (origin and axes). Siblings
	/// named "X.something" are moved under that marker so they can be placed and rotated in that
	/// frame.
	/// </summary>
	public class AC3DModel
	{

		// header: holds the AC3D header info
		public AC3DHeader headerValue;
		// the root object of the model, the first unnamed object is the only child of this object
		public AC3DObject worldObjectValue;
		// the materials used by the model. When loaded from a file they will be in order of the files index
		public ArrayList materialsValue = new ArrayList();
		/// <summary>
		/// When true, organizeUV merges vertices by position index alone and ignores texture
		/// coordinates for every object, not only for markers.
		/// </summary>
		private bool noUVValue = false;
		// the path to the textures for this model
		private string texturePathValue = string.Empty;
		/// <summary>
		/// Maps "&lt;name&gt;_rot" to the pivot GameObject made by insertRotNodes; createGameObject
		/// replaces it on each call, and if two pivots share a name the first one is kept.
		/// </summary>
		public Hashtable ht = new Hashtable();
        internal int scaleXYZ = 1;
        public string modelName = "model";

		// constructor that sets the texturepath
		public AC3DModel(string texturePath)
		{
			texturePathValue = texturePath;
		}


		private Hashtable texHT = new Hashtable();
		private int mk;
		private int mi;
        public static int SHAD_STD_MET = 1;
        public static int SHAD_STD_SPEC = 2;
        public static int SHAD_STD_SPEC_ACMAT = 3;
        public static int SHAD_VERTLIT = 4;
        /// <summary>
        /// Static, so the choice of shader family is shared by every AC3DModel and read while each
        /// mesh is built.
        /// </summary>
        public static int shaderType = SHAD_STD_SPEC;
        /// <summary>
        /// When true, createGameObject ends by stripping the renderer and mesh from marker objects.
        /// </summary>
        public static bool clearXYZ = true;
        /// <summary>
        /// When true, getRotMatrix2 negates the third axis column of each marker frame.
        /// </summary>
        public static bool convertLeftHanded = true;

	    /// <summary>
	    /// Maps an AC3D material index to its AC3DMaterial; organizeMaterials fills it and
	    /// createFlatGameObject reads it, so it must be filled before the meshes are built.
	    /// </summary>
	    private Hashtable matHT = new Hashtable();

		// property to access worldObject
		public virtual AC3DObject worldObject
		{
			get
			{
				return worldObjectValue;
            }
			set
			{
				worldObjectValue = value;
			}
		}




		// a quick add method for adding a material
		public virtual void addMaterial(AC3DMaterial newMaterial)
		{
			materialsValue.Add(newMaterial);
		}



		// property to access header object
		public virtual AC3DHeader header
		{
			get
			{
				return headerValue;
			}
			set
			{
				headerValue = value;
			}
		}


        // property to access materials object
		public virtual AC3DMaterial[] materials
		{
			get
			{
				// ArrayList.ToArray creates a new array on each read, so changing the returned
				// array does not change the model's list.
				return (AC3DMaterial[]) materialsValue.ToArray(typeof(AC3DMaterial));
			}
		}


		// property to access texturePath object
		public virtual string texturePath
		{
			get
			{
				return texturePathValue;
			}
		}

        /// <summary>
        /// Cache of built Unity materials. Textured ones are keyed by texture URL plus material
        /// index; untextured ones are keyed by object name plus submesh number.
        /// </summary>
        private Hashtable matHT1 = new Hashtable();


		/// <summary>
		/// Must be called before createGameObject, since noUVValue is read during mesh building.
		/// </summary>
		public void noUV(bool b)
		{
			noUVValue = b;
		}




        /// <summary>
        /// The steps depend on each other in this order. Materials must be indexed before the
        /// meshes are built. nestObjects adds the "_mov" suffix that transformObjects and
        /// insertRotNodes look for. transformObjects sets the marker poses that insertRotNodes
        /// copies. clearXYZObject removes the marker geometry only after its vertices have been
        /// used to compute the frames.
        /// </summary>
        public GameObject createGameObject()
        {
            ht = new Hashtable();
            this.organizeMaterials();
            GameObject go = this.createFlatGameObject();
            nestObjects(go);
            transformObjects(go);
            insertRotNodes(go);
            if (clearXYZ)
                clearXYZObject(go);
            return go;
        }


        /// <summary>
        /// Walks the whole subtree depth first, including children of the objects it strips.
        /// </summary>
        public void clearXYZObject(GameObject go)
        {
            Transform t1 = go.transform;
            go.name = go.name; 
            // Any name containing "_mov" marks a marker object; its box is hidden and its renderer
            // removed, while its children keep their meshes.
            if (go.name.IndexOf("_mov") >= 0)
            {
                if (go.GetComponent<Renderer>() != null)
                {
                    go.GetComponent<Renderer>().enabled = false; // mesh is not necessary in this case
                    GameObject.DestroyImmediate(go.GetComponent<Renderer>());
                }

            }

            // Bounds are recalculated here because transformObjects moved the vertices after the
            // mesh was built.
            MeshFilter mf1 = (MeshFilter)go.GetComponent(typeof(MeshFilter));
            if (mf1 != null && mf1.sharedMesh != null)
                mf1.sharedMesh.RecalculateBounds();  //this is necessary most probably for boundary coordinate calculations

            if (go.name.IndexOf("_mov") >= 0)
            {
                if (mf1 != null && mf1.sharedMesh != null)
                    mf1.sharedMesh = null;

                if (mf1 != null)
                    UnityEngine.Object.Destroy(mf1);
            }

            // The child count is read once; the loop only changes components, not the children, so
            // the count stays valid.
            int kids = t1.GetChildCount() ;
            for (int ii = 0; ii < kids; ii++)
            {
                clearXYZObject(t1.GetChild(ii).gameObject);
            }

        }



        /// <summary>
        /// Puts a "&lt;name&gt;_rot" pivot between each "_mov" marker and its children. The pivot
        /// takes the marker's world pose, so rotating the pivot turns the parts about the marker's
        /// origin and axes. The method recurses through each pivot it creates, so nested markers
        /// get pivots too.
        /// </summary>
        public void insertRotNodes(GameObject go)
        {
            Transform t1 = go.transform;

            int kids = t1.GetChildCount();

            string name;
            ArrayList childrenList;

            for (int ii = 0; ii < kids; ii++)
            {
                Transform tData = go.transform.GetChild(ii);
                int nnInd = tData.gameObject.name.IndexOf("_mov");
                // The index must be above zero, so a name that starts with "_mov" is skipped.
                if (nnInd > 0)
                {

                    childrenList = new ArrayList();
                    int pivotKids = tData.GetChildCount();

                    GameObject goEmpt = null;

                    Vector3 tPos;
                    Quaternion tRot;
                    Vector3 tSc = new Vector3(1f, 1f, 1f);

                    // Column 3 of localToWorldMatrix is the marker's world position; rotation
                    // comes from the same matrix.
                    tPos = (Vector3) tData.localToWorldMatrix.GetColumn(3);
                    tRot = QuaternionFromMatrix(tData.localToWorldMatrix);

                    // A marker with no parts gets a placeholder child, so its pivot is still
                    // created with something to hold.
                    if (pivotKids == 0)
                    {
                        goEmpt = new GameObject();
                        goEmpt.name = tData.name.Substring(0, nnInd) + "-empty";
                        goEmpt.transform.localPosition = tPos;
                        goEmpt.transform.localRotation = tRot;
                        goEmpt.transform.localScale = tSc;
                        goEmpt.transform.parent = tData;

                    }


                    // The count is read again so the placeholder added above is included and moved
                    // under the pivot.
                    pivotKids = tData.GetChildCount();

                    for (int jii = 0; jii < pivotKids; jii++)
                    {
                        childrenList.Add(tData.GetChild(jii));


                    }

                    name = tData.gameObject.name.Substring(0, nnInd);
                    // Position and rotation are set while the object has no parent, so they are
                    // world values. Assigning the parent afterwards keeps that world pose, which
                    // leaves the pivot at identity relative to the marker.
                    goEmpt = new GameObject();
                    goEmpt.name = name + "_rot";
                    goEmpt.transform.localPosition = tPos;
                    goEmpt.transform.localRotation = tRot;
                    goEmpt.transform.localScale = tSc;
                    goEmpt.transform.parent = tData;

                    // Hashtable.Add throws on a duplicate key; the exception is swallowed, so the
                    // first pivot registered under a name stays in ht.
                    try
                    {
                        ht.Add(goEmpt.name, goEmpt);
                    }
                    catch (Exception)
                    {
                    }
                    // Children are collected into a list first, because reparenting while indexing
                    // tData's children would shift their order and count.
                    for (int jii = 0; jii < childrenList.Count; jii++)
                    {
                        ((Transform)childrenList[jii]).parent = goEmpt.transform;
                    }
                    // Recursing through the pivot reaches any nested "_mov" markers that were
                    // moved under it.
                    insertRotNodes(goEmpt);
                }
            }

        }


        /// <summary>
        /// For each "_mov" child, gets the marker frame from its four vertices and makes that frame
        /// the child's local pose. It then moves the vertices of the marker and all its descendants
        /// into that frame with the inverse matrix, so they render in the same place. Recursion
        /// happens after the inverse is applied, so a nested marker's frame comes out relative to
        /// its parent marker.
        /// </summary>
        public void transformObjects(GameObject go)
        {
			int childcnt = go.transform.GetChildCount() ;
			for (int i = 0; i < childcnt; i++)
			{
				Transform t = go.transform.GetChild(i);
				int nnInd2 = t.gameObject.name.IndexOf("_mov");
				if (nnInd2 >0)
				{
					MeshFilter mf = t.gameObject.GetComponent<MeshFilter>();
					// A "_mov" object gets its MeshFilter in createFlatGameObject, and the marker
					// mesh is expected to hold exactly the four frame vertices.
					Vector3[] adjVert = mf.sharedMesh.vertices;

					// getRotMatrix2 returns the matrix with the translation in column 3

					Matrix4x4 tRotMat = getRotMatrix2(adjVert);
					Vector3 tPos;
					Quaternion tRot;
					Vector3 tSc= new Vector3 (1f, 1f, 1f);


					tPos = (Vector3)tRotMat.GetColumn(3);

					tRot = QuaternionFromMatrix(tRotMat);
					t.localPosition = tPos;
					t.localRotation = tRot;
					t.localScale = tSc;

					// Applying the inverse cancels the new local pose. A vertex at the frame
					// origin becomes (0,0,0) in the object's local space.
					transformGO(tRotMat.inverse, t.gameObject);
					transformObjects(t.gameObject);
				}
			}

		}


        /// <summary>
        /// Reads only the upper-left 3x3 block and expects orthonormal axes with no scale. Each
        /// component's size comes from a sum of diagonal terms, and Max(0, …) guards against small
        /// negative values from rounding. Example: a 90° turn about Z has m00=0, m11=0, m22=1,
        /// m10=1, m01=-1, giving w=√2/2, x=y=0 and z=√2/2.
        /// </summary>
        public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
        {

            // Adapted from: http://www.euclideanspace.com/maths/geometry/rotations/conversions/matrixToQuaternion/index.htm
            Quaternion q;

            q = new Quaternion();
            q.w = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2])) / 2;
            q.x = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2])) / 2;
            q.y = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2])) / 2;
            q.z = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2])) / 2;
            // The signs of x, y and z come from the antisymmetric off-diagonal differences, with w
            // kept positive. Mathf.Sign(0) returns 1, so a zero component keeps its sign.
            q.x *= Mathf.Sign(q.x * (m[2, 1] - m[1, 2]));
            q.y *= Mathf.Sign(q.y * (m[0, 2] - m[2, 0]));
            q.z *= Mathf.Sign(q.z * (m[1, 0] - m[0, 1]));
            return q;
        }


        public static void printMat(Matrix4x4 m)
        {
            CVLog.log(m.m00 + " " + m.m01 + " " + m.m02 + " " + m.m03);
            CVLog.log(m.m10 + " " + m.m11 + " " + m.m12 + " " + m.m13);
            CVLog.log(m.m20 + " " + m.m21 + " " + m.m22 + " " + m.m23);
            CVLog.log(m.m30 + " " + m.m31 + " " + m.m32 + " " + m.m33);

        }

        /// <summary>
        /// Applies m to every vertex of go's mesh and then of each descendant's mesh. MultiplyPoint
        /// includes the translation column.
        /// </summary>
        public void transformGO(Matrix4x4 m, GameObject go)
        {
            Transform t1 = go.transform;
               MeshFilter mf1 = go.GetComponent<MeshFilter>();
            // An object without a MeshFilter ends the walk for its whole subtree, not just for
            // itself.
            if (mf1 == null)
                return;
            Vector3[] avert = mf1.sharedMesh.vertices;

            if (avert == null)
                return;

                     for (int iVert = 0; iVert < avert.Length; iVert++)
            {

                avert[iVert] = m.MultiplyPoint(avert[iVert]);
            }

                    mf1.sharedMesh.vertices = avert;


            int kids = t1.GetChildCount();
            for (int ii = 0; ii < kids; ii++)
            {
                Transform tData = t1.GetChild(ii);
                transformGO(m,tData.gameObject);
            }


        }




        /// <summary>
        /// Groups sibling objects under their markers by name. A child named "door.XYZObject" is
        /// renamed "door". Siblings named "door.panel" and "door.handle" are renamed "panel" and
        /// "handle" and reparented under it. The marker then becomes "door_mov", and the method
        /// recurses into it so deeper markers are handled the same way.
        /// </summary>
        public void nestObjects(GameObject go)
        {
            int kids = go.transform.GetChildCount();
            Transform[] childrenT = new Transform[kids];
            string[] childrenName = new string[kids];


            GameObject goEmpt = null;

            string name;

            Transform t1;

            ArrayList boLst = new ArrayList();

            for (int ii = 0; ii < kids; ii++)
            {
                childrenT[ii] = go.transform.GetChild(ii);
                childrenName[ii] = childrenT[ii].gameObject.name;
                int nnInd = childrenName[ii].IndexOf(".XYZObject");
                int nnInd1 = childrenName[ii].IndexOf(".");
                // A name that starts with ".XYZObject" (index 0) is not treated as a marker.
                if (nnInd > 0)
                {
                    
                    name = childrenName[ii].Substring(0, nnInd); 
                    t1= childrenT[ii];
                    t1.name = name;
                    boLst.Add(t1);
                }

            }


            // With no markers at this level, nothing below is regrouped; deeper markers are
            // reached only through a marker's recursion.
            if (boLst.Count == 0)
                return;

            ArrayList[] childrenList = new ArrayList[boLst.Count];

            for (int ii = 0; ii < boLst.Count; ii++)
            {
                childrenList[ii] = new ArrayList();

                t1 = (Transform)boLst[ii];
                name = t1.gameObject.name;
                string suffix = string.Empty;
                // Children are read again for each marker because earlier markers renamed some
                // siblings. A later marker whose name was shortened, such as "door.hinge" becoming
                // "hinge", then matches siblings by its new name.
                kids = go.transform.GetChildCount();
                childrenT = new Transform[kids];


                for (int jj = 0; jj < kids; jj++)
                {
                    childrenT[jj] = go.transform.GetChild(jj);
                    if (childrenT[jj] == null)
                        continue;
                    if (childrenT[jj] == t1)
                        continue;
                    childrenName[jj] = childrenT[jj].gameObject.name;
                    // The sibling's name must be longer than "name." so the remaining suffix is
                    // not empty.
                    if (childrenName[jj].Length > (name.Length + 1))
                    {

                        string s1 = childrenName[jj].Substring(0, name.Length + 1);
                        if (s1.CompareTo(name + ".") == 0)
                        {
                            suffix = childrenName[jj].Substring(name.Length + 1);
                            childrenT[jj].gameObject.name = suffix;
                            childrenList[ii].Add(childrenT[jj]);
                        }
                    }

                }


            } //for boolst



            for (int ii = 0; ii < boLst.Count; ii++)
            {
               
                t1 = (Transform)boLst[ii];

                Transform tParent = t1;
                for (int jii = 0; jii < childrenList[ii].Count; jii++)
                {
                    ((Transform)childrenList[ii][jii]).parent = t1;

                }

                // The "_mov" suffix is added only after all markers at this level have collected
                // their children, so name matching above never sees it.
                t1.gameObject.name = t1.gameObject.name + "_mov";

                // The recursion sees the renamed children, such as "hinge.XYZObject", as new
                // markers inside this marker.
                nestObjects(t1.gameObject);

            }

        }



		//****************************** UV adjusting code
		// every distinct pair of vertex and texture coordinate becomes its own mesh vertex,
		// so that discontinuous texture coordinates can be stored as continuous UV coordinates
		public void organizeUV(AC3DObject pObj)
		{
            // Objects without vertex positions or surfaces leave vertices, uv and triangles unset.
            if(pObj.adjustedVertices==null)
                return;
            if(pObj.surfaces == null)
                return;

            // Markers are merged by vertex index alone, so they keep exactly as many vertices as
            // they reference, which is four for a valid frame. getRotMatrix2 requires this count.
            bool noUVFlag = false;
            if (noUVValue)
                noUVFlag = true;
            if (pObj.name.IndexOf("XYZObject") >= 0)
                noUVFlag = true;

			int numSurfaces = pObj.surfaces.Count;
			// Only surfVerts and textCoords entries 0 to 2 are read, so each surface is treated as
			// one triangle.
			pObj.triangles = new int[numSurfaces * 3];

            int surfPos, vert;

         
			// loop over surfaces
			Hashtable ht = new Hashtable();
            // This ht is a local table that shadows the ht field; it maps a "vertex u v" key to
            // one SurfaceVertex.
            SurfaceVertex tb;
    		string key;
    
			for (int ii = 0; ii < numSurfaces; ii++)
			{
				// get the current surface
				AC3DSurface thissurface = (AC3DSurface)pObj.surfaces[ii];
				
				surfPos = 0;
				vert = thissurface.surfVerts[surfPos];
                tb = new SurfaceVertex();
                tb.surfInd = ii;
                tb.vertInd = vert;
                tb.svInd = surfPos;
                tb.tX = thissurface.textCoords[surfPos][0];
                tb.tY = thissurface.textCoords[surfPos][1];
                // Example: vertex 1 used with UV (0.5,0) on one surface and (0.5,1) on another
                // gives keys "1 0.5 0" and "1 0.5 1", so it becomes two mesh vertices. Identical
                // pairs overwrite each other and stay one vertex.
                key = vert + " " + tb.tX +" " + tb.tY;
                if (noUVFlag) key = vert + " ";
                ht[key] = tb;

                surfPos = 1;
                vert = thissurface.surfVerts[surfPos];
                tb = new SurfaceVertex();
                tb.surfInd = ii;
                tb.vertInd = vert;
                tb.svInd = surfPos;
                tb.tX = thissurface.textCoords[surfPos][0];
                tb.tY = thissurface.textCoords[surfPos][1];
                key = vert + " " + tb.tX + " " + tb.tY;
                if (noUVFlag) key = vert + " ";
                ht[key] = tb;

                surfPos = 2;
                vert = thissurface.surfVerts[surfPos];
                tb = new SurfaceVertex();
                tb.surfInd = ii;
                tb.vertInd = vert;
                tb.svInd = surfPos;
                tb.tX = thissurface.textCoords[surfPos][0];
                tb.tY = thissurface.textCoords[surfPos][1];
                key = vert + " " + tb.tX + " " + tb.tY;
                if (noUVFlag) key = vert + " ";
                ht[key] = tb;
			}


            // The count of distinct keys is the new vertex count.
            int numVerticesNew = ht.Count;
            pObj.vertices = new Vector3[numVerticesNew];
            pObj.uv = new Vector2[numVerticesNew];
            int countInd = 0;
            // New indices follow Hashtable enumeration order; the order is arbitrary, but each
            // entry's position and UV stay together.
            foreach (DictionaryEntry de in ht)
            {
                tb = (SurfaceVertex)de.Value;
                pObj.vertices[countInd] = pObj.adjustedVertices[tb.vertInd];
                // vertInd is overwritten with the new index in the stored object, so the second
                // pass below gets the new index by looking up the same old key.
                tb.vertInd = countInd;
                pObj.uv[countInd] = new Vector2(tb.tX, tb.tY);
                countInd++;

            }
			
			// loop over surfaces
			
			numSurfaces =pObj.surfaces.Count;
		
			for (int ii = 0; ii < numSurfaces; ii++)
			{
				// get the current surface
				AC3DSurface thissurface = (AC3DSurface)pObj.surfaces[ii];
				
				surfPos = 0;

                // The key is built from the old index before that slot is overwritten, so it
                // matches the key from the first pass.
                key = thissurface.surfVerts[surfPos] + " " + thissurface.textCoords[surfPos][0] + " " + thissurface.textCoords[surfPos][1];
                if (noUVFlag) key = thissurface.surfVerts[surfPos] +" ";
                tb = (SurfaceVertex)ht[key];
				thissurface.surfVerts[surfPos] = tb.vertInd;
				
                surfPos = 1;

                key = thissurface.surfVerts[surfPos] + " " + thissurface.textCoords[surfPos][0] + " " + thissurface.textCoords[surfPos][1];
                if (noUVFlag) key = thissurface.surfVerts[surfPos] + " ";
                tb = (SurfaceVertex)ht[key];
				thissurface.surfVerts[surfPos] = tb.vertInd;
				

                surfPos = 2;
                key = thissurface.surfVerts[surfPos] +" " + thissurface.textCoords[surfPos][0] + " " + thissurface.textCoords[surfPos][1];
                if (noUVFlag) key = thissurface.surfVerts[surfPos] + " ";
                tb = (SurfaceVertex)ht[key];
				thissurface.surfVerts[surfPos] = tb.vertInd;
				
                // Now with the vertex info we can store the triangles

                pObj.triangles[3 * ii] = thissurface.surfVerts[0];
                // Each surface fills three slots, so surface ii occupies triangles[3ii] to
                // [3ii+2].
                pObj.triangles[3 * ii + 1] = thissurface.surfVerts[1];
                pObj.triangles[3 * ii + 2] = thissurface.surfVerts[2];
                
			}

        }



        /// <summary>
        /// Creates the root named modelName and builds one subtree under it for each child of the
        /// world object. The path strings only feed log messages.
        /// </summary>
        public GameObject createFlatGameObject()
        {
            GameObject go = new GameObject();
            go.name = modelName;

            // When there is no world object or it has no children, the root is returned empty.
            if (worldObject == null || worldObject.kids == null) return go;

            //go is the parent of object below
            mk = 1;
            string path0 = go.name.ToString();
            string path1 = AC3DLoader.startPath + "/" + path0;

            // Each child of the world object gets its own subtree under the root, built depth
            // first.
            foreach (AC3DObject pObj in worldObject.kids)
            {
                GameObject newgo = createFlatGameObject(path1, path0, pObj);
                newgo.transform.parent = go.transform;
            }

            System.Collections.ICollection k1 = texHT.Keys;
            int jj = 1;
            foreach (string key1 in k1)
            {
                Texture2D t1 = (Texture2D)texHT[key1];
                int lInd = key1.LastIndexOf('/');
                string s2 = "texture";
                if(lInd>0&&((lInd+1)<key1.Length))
                    s2 = key1.Substring(lInd+1);
                lInd = s2.IndexOf('.');
                if(lInd>0)
                    s2 = s2.Substring(0,lInd);
                string t1path = "Assets/" + go.name + "/" + "Tex-"+s2+ "-" + jj + ".asset";
                jj++;
            }
            k1 = matHT1.Values;
            jj = 1;
            foreach (Material m1 in k1)
            {
                jj++;
            }
            return go;
        }



        /// <summary>
        /// Builds one GameObject with a mesh and one submesh per shape node, picks or builds a
        /// material for each shape node, then recurses into pObj.kids. Textures and materials are
        /// cached in texHT and matHT1, so they are shared across objects of the model.
        /// </summary>
        private GameObject createFlatGameObject(string path, string name, AC3DObject pObj)
        {
            GameObject go = new GameObject();
            go.name = pObj.name;
            CVLog.log("1 createFlatGameObject " + go.name+" path="+path+" name="+name);
            MeshFilter mf = (MeshFilter)go.AddComponent(typeof(MeshFilter));
            MeshRenderer mr = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
            string defTexturePath = "notexture";
            Texture2D thistexture = null;
            if (pObj.textureName != null)
            {
                defTexturePath = "file://" + pObj.texturePath + "/" + pObj.textureName;
                CVLog.log("Requires texture from " + defTexturePath);
                thistexture = (Texture2D)texHT[defTexturePath];

                // On a cache miss the file is fetched through WWW, waiting until isDone, then the
                // texture is applied and stored under the same URL.
                if (thistexture == null)
                {
                    WWW u1 = new WWW(defTexturePath);
                    while (!u1.isDone) { }
                    thistexture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
                    u1.LoadImageIntoTexture(thistexture);
                    thistexture = u1.texture;
                    thistexture.Apply();
                    texHT[defTexturePath] = thistexture;
                    CVLog.log("Added textureto textHT from " + defTexturePath);

                }
                else
                {
                    CVLog.log("ALoading cashed texture from  textHT for "+defTexturePath);
                }


            }

            if (thistexture == null)
            {
                CVLog.log("Error: texture is null");
            }
            else
            {
                CVLog.log("Now we have texture not null");
            }

            // create the geometry
            Mesh mph = new Mesh();
			// Assigning mf.mesh before the arrays are filled is allowed; the mesh is filled in
			// place below.
			mf.mesh  = mph ;

            int numSurfaces = 0;
            numSurfaces = pObj.surfaces.Count;
     

            // Must run before the mesh arrays are set: it creates pObj.vertices, uv and triangles
            // and rewrites each surface's surfVerts to the new indices used by the shape-node
            // loop.
            organizeUV(pObj);
           

            mph.vertices = pObj.vertices;
            mph.triangles = pObj.triangles;

            mph.uv = pObj.uv;

 
            // An object with no shape nodes still gets one submesh and one material slot.
            int submeshcountnew = pObj.shapeNodes.Count;
            if (submeshcountnew == 0)
                submeshcountnew = 1;
            Material[] mtmats = new Material[submeshcountnew];


            // The default material fills slot 0, so an object without shape nodes still renders.
            // It is also kept for a shape node whose material index is missing from matHT.
            Material tm = null;
            if(shaderType == SHAD_STD_MET)
                tm = new Material(Shader.Find("Custom/Standard2Sided"));
            if (shaderType == SHAD_STD_SPEC)
                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
            if (shaderType == SHAD_STD_SPEC_ACMAT)
                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
            if (shaderType == SHAD_VERTLIT)
                tm = new Material(Shader.Find("Custom/ReflectiveSpecular"));

            mtmats[0] = tm;
            int submse = 0;
            mph.subMeshCount = pObj.shapeNodes.Count;
            // The second assignment wins, so the count is at least 1 even when there are no shape
            // nodes.
            mph.subMeshCount = submeshcountnew;
            int imN = 0;
            foreach (DictionaryEntry de in pObj.shapeNodes)
            {
                CVLog.log("submesh " + imN);
                AC3DShapeNodeKey ac3dsnk = (AC3DShapeNodeKey)de.Key;
                AC3DShapeNode ac3dsn = (AC3DShapeNode)de.Value;

                CVLog.log("looking for material" + ((AC3DSurface)ac3dsn.surfaces[0]).material);
               


                // The whole shape node uses the material of its first surface.
                int mtlInd = ((AC3DSurface)ac3dsn.surfaces[0]).material;

                AC3DMaterial acMaterial;

                acMaterial = (AC3DMaterial)matHT[mtlInd];

                System.Collections.ICollection tt = matHT.Keys;
                // When the index is missing, tm keeps its previous value: the default or the
                // material of the preceding shape node.
                if (acMaterial == null)
                {
                    CVLog.log("material not found for ind=" + mtlInd);

                }
                else
                {
                    CVLog.log("material was found for ind=" + ((AC3DSurface)ac3dsn.surfaces[0]).material);
                    
                   tm = (Material)matHT1[defTexturePath+mtlInd];
                    if (tm == null)
                    {
                        // Zero translucency selects the opaque setup; any other value selects the
                        // blended branch below.
                        if (acMaterial.translucency == 0)
                        {
                            if (shaderType == SHAD_STD_MET)
                                tm = new Material(Shader.Find("Custom/Standard2Sided"));
                            if (shaderType == SHAD_STD_SPEC)
                                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
                            if (shaderType == SHAD_STD_SPEC_ACMAT)
                                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
                            if (shaderType == SHAD_VERTLIT)
                                tm = new Material(Shader.Find("Custom/ReflectiveSpecular"));

                            if (shaderType == SHAD_STD_MET)
                            {
                                // Basic material for good plastic like  appearance, non-metal
                                // must have plenty else will shining too bright.
                                tm = new Material(Shader.Find("Custom/Standard2Sided"));
                                tm.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
                                tm.SetColor("_EmissionColor", new Color(0f, 0f, 0f, 1f));
                                tm.SetFloat("_Metallic", 0.4f);  //controls how much envinronment reflections will appear in color
                                tm.SetFloat("_Glossiness", 0.5f);
                                //on metal the reflected picture is metal picture itself

                            }

                            if (shaderType == SHAD_STD_SPEC)
                            {
                                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
                                tm.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
                                tm.SetColor("_SpecColor", new Color(0.2f, 0.2f, 0.2f, 1f));
                                tm.SetColor("_EmissionColor", new Color(0f, 0f, 0f, 1f));
                                tm.SetFloat("_Glossiness", 0.5f);

                            }

                            if (shaderType == SHAD_STD_SPEC_ACMAT)
                            {
                                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
                                tm.SetColor("_Color", acMaterial.colour);
                                tm.SetColor("_SpecColor", acMaterial.specular);
                                tm.SetColor("_EmissionColor", acMaterial.emissive);
                                // Shininess is divided by 128 for glossiness; a shininess of 64
                                // gives 0.5.
                                tm.SetFloat("_Glossiness", acMaterial.shininess/128f);
                            }


                            if (shaderType == SHAD_VERTLIT)
                            {

                                tm = new Material(Shader.Find("Custom/ReflectiveSpecular"));
                                // Writes into the AC3DMaterial held in matHT, so every object that
                                // uses this index sees the forced alpha of 1.
                                acMaterial.colour = new Color(acMaterial.colour.r, acMaterial.colour.g, acMaterial.colour.b, 1f);

                                tm.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
                                tm.SetColor("_Ambient", acMaterial.ambience);
                                tm.SetColor("_SpecColor", acMaterial.specular);
                                tm.SetColor("_Emission", acMaterial.emissive);
                                tm.SetFloat("_Shininess", acMaterial.shininess/128f);
                                tm.SetColor("_ReflectColor", new Color(0f, 0f, 0f));

                            }

                        }
                        else
                        {


                            if (shaderType == SHAD_STD_MET)
                            {
                                tm = new Material(Shader.Find("Custom/Standard2Sided"));
                                // Each transparent branch switches the material to blended
                                // rendering, enabling _ALPHAPREMULTIPLY_ON, turning off depth
                                // writes and using render queue 3000.
                                tm.SetFloat("_Mode", 3f);
                                tm.SetOverrideTag("RenderType", "Transparent");
                                tm.SetInt("_SrcBlend", 1);
                                tm.SetInt("_DstBlend", 10);
                                tm.SetInt("_ZWrite", 0);
                                tm.DisableKeyword("_ALPHATEST_ON");
                                tm.DisableKeyword("_ALPHABLEND_ON");
                                tm.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                tm.renderQueue = 3000;

                                // Basic material for good plastic like  appearance, non-metal
                                // must have plenty else will shining too bright.

                                tm.SetColor("_Color", new Color(1f, 1f, 1f, 1f - acMaterial.translucency));
                                tm.SetColor("_EmissionColor", new Color(0f, 0f, 0f, 1f));
                                tm.SetFloat("_Metallic", 0.1f);  //controls how much envinronment reflections will appear in color
                                tm.SetFloat("_Glossiness", 0.5f);
                                //on metal the reflected picture is metal picture itself

                            }

                            if (shaderType == SHAD_STD_SPEC)
                            {
                                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
                                tm.SetFloat("_Mode", 3f);
                                tm.SetOverrideTag("RenderType", "Transparent");
                                tm.SetInt("_SrcBlend", 1);
                                tm.SetInt("_DstBlend", 10);
                                tm.SetInt("_ZWrite", 0);
                                tm.DisableKeyword("_ALPHATEST_ON");
                                tm.DisableKeyword("_ALPHABLEND_ON");
                                tm.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                tm.renderQueue = 3000;

                                // Alpha is 1 minus translucency; a translucency of 0.25 gives
                                // alpha 0.75.
                                tm.SetColor("_Color", new Color(1f, 1f, 1f, 1f - acMaterial.translucency));
                                tm.SetColor("_SpecColor", new Color(.1f, .1f, .1f, 1f));
                                tm.SetColor("_EmissionColor", new Color(0f, 0f, 0f, 1f));
                                tm.SetFloat("_Glossiness", 0.5f);

                            }


                            if (shaderType == SHAD_STD_SPEC_ACMAT)
                            { 
                                tm = new Material(Shader.Find("Custom/Standard2SidedSpec"));
                                tm.SetFloat("_Mode", 3f);
                                tm.SetOverrideTag("RenderType", "Transparent");
                                tm.SetInt("_SrcBlend", 1);
                                tm.SetInt("_DstBlend", 10);
                                tm.SetInt("_ZWrite", 0);
                                tm.DisableKeyword("_ALPHATEST_ON");
                                tm.DisableKeyword("_ALPHABLEND_ON");
                                tm.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                tm.renderQueue = 3000;
                                // Changes the colour stored in the shared AC3DMaterial, so the
                                // alpha carries over to later objects using the same index.
                                acMaterial.colour = new Color(acMaterial.colour.r, acMaterial.colour.g, acMaterial.colour.b, 1f - acMaterial.translucency);

                                tm.SetColor("_Color", acMaterial.colour);
                                tm.SetColor("_SpecColor", acMaterial.specular);
                                tm.SetColor("_EmissionColor", acMaterial.emissive);
                                tm.SetFloat("_Glossiness", acMaterial.shininess/128f);
                            }


                            if (shaderType == SHAD_VERTLIT)
                            {
                               
                                tm = new Material(Shader.Find("Custom/TransparentVertexLit"));
                                acMaterial.colour = new Color(acMaterial.colour.r, acMaterial.colour.g, acMaterial.colour.b, 1f - acMaterial.translucency);

                                tm.SetColor("_Color", acMaterial.colour);
                                tm.SetColor("_Ambient", acMaterial.ambience);
                                tm.SetColor("_SpecColor", acMaterial.specular);
                                tm.SetColor("_Emission", acMaterial.emissive);
                                tm.SetFloat("_Shininess", acMaterial.shininess / 128f);
                                tm.SetColor("_ReflectColor", new Color(0f, 0f, 0f));

                            }


                        }

                    }

                    // A texture overrides the main texture of a cached material as well as a new
                    // one.
                    if (thistexture != null)
                    {
                        tm.mainTexture = thistexture;
                        matHT1[ defTexturePath+mtlInd] = tm;

                        CVLog.log(go.name.ToString() + " *** add material (with texture) " + defTexturePath);
                    }
                    else
                    {
                        matHT1[go.name.ToString() + "-MatNoTexture-" + submse] =tm;
                        CVLog.log("### add material MatNoTexture-" + submse);
                    }
                   
                }
                // submse and imN advance together, so material slot i and submesh i always refer
                // to the same shape node.
                mtmats[submse] = tm;
                submse++;
                numSurfaces = ac3dsn.surfaces.Count;
                // These indices were already remapped by organizeUV, so they address the merged
                // vertex array.
                int[] tristmp = new int[numSurfaces*3];
                for (int iik=0;iik<numSurfaces;iik++)
                {
                    tristmp[3*iik] = ((AC3DSurface)ac3dsn.surfaces[iik]).surfVerts[0];
                    tristmp[3 * iik + 1] = ((AC3DSurface)ac3dsn.surfaces[iik]).surfVerts[1];
                    tristmp[3 * iik + 2] = ((AC3DSurface)ac3dsn.surfaces[iik]).surfVerts[2];
                }
                 mph.SetTriangles(tristmp, imN);
                 imN++;
                 // imN is incremented first, so the loop stops after the eleventh shape node and
                 // later submeshes get no triangles of their own.
                 if (imN > 10)
                     break;
            }

            // Setting materials afterwards replaces the single material with the full array, one
            // entry per submesh.
            go.GetComponent<Renderer>().material = mtmats[0];
            go.GetComponent<Renderer>().materials = mtmats;


            // Normals are computed from the final vertices and triangles. transformObjects later
            // moves marker-frame vertices; clearXYZObject recalculates only the bounds.
            mph.RecalculateNormals();
            mph.RecalculateBounds();
            mph.Optimize();
            CVLog.log("*********************************** mesh created "+path+"/" +name+"-"+go.name + "-mesh"+mk+".asset");
            CVLog.log("******** mesh created submeshes="+mph.subMeshCount+" materials="+mtmats.Length+" pObj.shapeNodes.Count="+pObj.shapeNodes.Count);
            mk++;
            // Each nested object's name is appended to the name path used in logs, and its subtree
            // is attached under this object.
            foreach (AC3DObject tobj in pObj.kids)
            {
                    // Nested AC3D objects are built under the object that holds them.
                    createFlatGameObject(path, name + "-" + go.name, tobj).transform.parent = go.transform;
            }
            return go;

        }




        /// <summary>
        /// Keeps the first material for each index; later materials with the same index are
        /// ignored. matHT is never cleared, so entries from an earlier call stay.
        /// </summary>
        public void organizeMaterials()
		{
			foreach (AC3DMaterial currentMaterial in materials)
			{
				AC3DMaterial acMaterial = (AC3DMaterial)matHT[currentMaterial.index];
				if(acMaterial==null)
				{
					acMaterial = currentMaterial;
					matHT[currentMaterial.index] = acMaterial;
                    CVLog.log("Add Material "+currentMaterial.index+" amat.translucency="+currentMaterial.translucency);
				}
			}
            CVLog.log("Materials count: " + matHT.Count);


		}


        /// <summary>
        /// Builds the frame matrix from a four-vertex marker: one corner is the origin and the
        /// other three mark the axes, with arm lengths in the ratio 1:2:3. The shortest arm becomes
        /// the Y axis, the middle one X and the longest Z. The translation column is the origin
        /// corner. Any other vertex count or shape gives the identity matrix.
        /// </summary>
        internal virtual Matrix4x4 getRotMatrix2(Vector3[] adjVert)
        {

            Vector3 AAxi = new Vector3();
            Vector3 BAxi = new Vector3();
            Vector3 CAxi = new Vector3();
            Vector3 O = new Vector3();
            float[][] matr = null;

            Matrix4x4 m = new Matrix4x4();
            m.m00 = 1;
            m.m01 = 0;
            m.m02 = 0;
            m.m03 = 0;
            m.m10 = 0;
            m.m11 = 1;
            m.m12 = 0;
            m.m03 = 0;
            m.m20 = 0;
            m.m21 = 0;
            m.m22 = 1;
            m.m23 = 0;
            m.m30 = 0;
            m.m31 = 0;
            m.m32 = 0;
            m.m33 = 1;

            // Markers with other than four vertices get the identity, so their parts are left in
            // place.
            if (adjVert.Length != 4)
            {
                CVLog.log("AC3DModel:getRotMatrix: wrong vertexx number in XYZObject ");
                return m;
            }

            float[] dist = new float[3];
            // Finds the corner whose distances to the other three are in ratio 1:2:3; −1 means no
            // corner fits.
            int nInd = getCoordIndex(adjVert[0], adjVert[1], adjVert[2], adjVert[3]);
            if (nInd < 0)
            {
                CVLog.log("AC3DModel:getRotMatrix: wrong proportions in XYZObject ");
                return m;
            }


            // The origin corner is moved to slot 0, which reorders the caller's array in place.
            Vector3 tv = adjVert[0];
            adjVert[0] = adjVert[nInd];
            adjVert[nInd] = tv;

            // dist[i] is the distance from the origin to adjVert[i+1].
            dist = getDist(adjVert[0], adjVert[1], adjVert[2], adjVert[3]);

            float tt = 0.0f;
            // These three compare-and-swap steps sort the distances ascending and swap the
            // matching vertices, leaving adjVert[1] nearest and adjVert[3] farthest.
            if (dist[0] > dist[1])
            {
                tt = dist[1]; dist[1] = dist[0]; dist[0] = tt;
                tv = adjVert[2]; adjVert[2] = adjVert[1]; adjVert[1] = tv;
            }
            if (dist[0] > dist[2])
            {
                tt = dist[2]; dist[2] = dist[0]; dist[0] = tt;
                tv = adjVert[3]; adjVert[3] = adjVert[1]; adjVert[1] = tv;
            }
            if (dist[1] > dist[2])
            {
                tt = dist[2]; dist[2] = dist[1]; dist[1] = tt;
                tv = adjVert[3]; adjVert[3] = adjVert[2]; adjVert[2] = tv;
            }
            // normalize the distances

            dist[1] = dist[1] / dist[0];
            dist[2] = dist[2] / dist[0];
            dist[0] = 1;

            if (dist[1] > 1.9f && dist[1] < 2.1f) { dist[1] = 2; }
            if (dist[2] > 1.9f && dist[2] < 2.1f) { dist[2] = 3; }

            // rotation matrix calculating
            O = adjVert[0];
            // The middle arm goes to column 0 and the shortest to column 1. Example: origin
            // (0,0,0) with corners (0,1,0), (2,0,0) and (0,0,3) gives X=(1,0,0), Y=(0,1,0) and
            // Z=(0,0,3) before normalization.
            AAxi = adjVert[2];
            BAxi = adjVert[1];
            CAxi = adjVert[3];
            AAxi.x = AAxi.x - O.x; AAxi.y = AAxi.y - O.y; AAxi.z = AAxi.z - O.z;
            BAxi.x = BAxi.x - O.x; BAxi.y = BAxi.y - O.y; BAxi.z = BAxi.z - O.z;
            CAxi.x = CAxi.x - O.x; CAxi.y = CAxi.y - O.y; CAxi.z = CAxi.z - O.z;
            // The axes are only normalized, not made orthogonal, so the matrix is a pure rotation
            // only when the three arms are perpendicular.
            AAxi.Normalize();
            BAxi.Normalize();
            CAxi.Normalize();

            // With convertLeftHanded, the example's Z column becomes (0,0,-1).
            float mult = 1.0f;
            if (convertLeftHanded)
                mult = -1.0f;

            m.m00 = AAxi.x; m.m01 = BAxi.x; m.m02 = CAxi.x*mult; m.m03 = O.x * 1;
            m.m10 = AAxi.y; m.m11 = BAxi.y; m.m12 = CAxi.y*mult; m.m13 = O.y * 1;
            m.m20 = AAxi.z; m.m21 = BAxi.z; m.m22 = CAxi.z*mult; m.m23 = O.z * 1;
            m.m30 = 0; m.m31 = 0; m.m32 = 0; m.m33 = 1;

            return m;
        }


        // return distances bw points
        internal virtual float[] getDist(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Returns the distances from p0 to p1, p2 and p3, in that order.
            float[] dist = new float[3];
            Vector3 v = new Vector3();
            Vector3 vm = new Vector3();

            v = p0;
            v -= p1;
            vm = v; dist[0] = vm.magnitude;

            v = p0;
            v -= p2;
            vm = v; dist[1] = vm.magnitude;

            v = p0;
            v -= p3;
            vm = v; dist[2] = vm.magnitude;

            return dist;
        }


        // check relations of points inside the parallepiped to catch coordinat center coordinates
        // p0 - point
        internal virtual int getCoordIndex(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Each vertex is tried in turn as the candidate corner with the others as arm ends;
            // the first that passes wins.
            if (checkCoordCenter(p0, p1, p2, p3)) return 0;
            if (checkCoordCenter(p1, p0, p2, p3)) return 1;
            if (checkCoordCenter(p2, p1, p0, p3)) return 2;
            if (checkCoordCenter(p3, p1, p2, p0)) return 3;
            return -1;
        }

        // check relations of points inside the parallelepiped to catch if it is a coordinate center
        // p0 - point
        internal virtual bool checkCoordCenter(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {

            float[] dist = new float[3];
            Vector3 v = new Vector3();
            Vector3 vm = new Vector3();

            // Measures the distances from p0 to the other three points, then sorts and normalizes
            // them below.
            v = p0;
            v -= p1;
            vm = v; dist[0] = vm.magnitude;

            v = p0;
            v -= p2;
            vm = v; dist[1] = vm.magnitude;

            v = p0;
            v -= p3;
            vm = v; dist[2] = vm.magnitude;

            // After these three steps dist is sorted ascending: the first two put the smallest in
            // slot 0, the third orders the rest.
            float tt = 0.0f;
            if (dist[0] > dist[1])
            {
                tt = dist[1]; dist[1] = dist[0]; dist[0] = tt;
            }
            if (dist[0] > dist[2])
            {
                tt = dist[2]; dist[2] = dist[0]; dist[0] = tt;
            }
            if (dist[1] > dist[2])
            {
                tt = dist[2]; dist[2] = dist[1]; dist[1] = tt;
            }

            // Dividing by the shortest arm makes the test scale-free. A zero shortest distance
            // yields Infinity or NaN, which fails the range test below.
            dist[1] = dist[1] / dist[0];
            dist[2] = dist[2] / dist[0];
            dist[0] = 1;

            // Ratios must be within 0.1 of 2 and 3. For the opposite end point (2,0,0) of the
            // example marker, the distances 2, √5 and √13 give ratios of about 1.12 and 1.80, so
            // that point is rejected.
            if (dist[1] > 1.9f & dist[1] < 2.1f & dist[2] > 2.9f & dist[2] < 3.1f)
            {   // parallelepiped
                return true;
            }
            return false;
        }


    }

}

/*
 * Holds an in-memory 3D model tree and reshapes it in place. AC3DObject nodes carry a placement
 * matrix built from their rotation and location, raw vertices, kid objects and AC3DSurface faces.
 * organize() moves kids whose names share a dotted prefix into generated group objects.
 * adjustVertices() applies each non-root node's own placement to its vertices, and
 * organizeSurfaces() buckets every node's faces into AC3DShapeNode lists by material. Parent links
 * drive adjustVertices, so they must be set before it runs. StringTokenizer splits text into
 * non-empty tokens.
 */
using System;
using System.IO.Compression;
using com.evnero;
using com.evnero.util;
using com.evnero.loaders.ac3d;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.evnero.loaders.ac3d {
    public class Bag1 {
        public int ind1 ;
        public int ind2  ;
    }

    public class SurfaceVertex {
        public int surfInd = 0;
        public int vertInd ;
        public int svInd ;
        public float tX;
        public float tY;
        
        /// <summary>
        /// Writes all five fields on one line through CVLog.log, so nothing appears unless that
        /// logger's switch is on.
        /// </summary>
        public void print () {
            CVLog.log("surfInd=" + surfInd + " vertInd=" + vertInd + " svInd=" + svInd + " tX=" + tX + " tY=" + tY);
        }
            
    }
 
    public class AC3DObject {
        
        /// <summary>
        /// Type codes kept in typeValue; organize() tags the groups it creates with TYPE_GROUP and
        /// recurses only into kids carrying that code.
        /// </summary>
        public const int TYPE_WORLD = 0;
        public const int TYPE_POLY  = 1;
        public const int TYPE_GROUP = 2;
        public const int TYPE_LIGHT = 200;
        
        private int typeValue ;
        private string nameValue ;
        private string textureNameValue;
        
        private float[]   rotationValue ;
        private float[]   locationValue ;
        public  float[][] verts ;
        
        /// <summary>
        /// These initial values never survive, since the only constructor assigns every one of
        /// them.
        /// </summary>
        private float textureRepeatXValue = 1.0f ;
        private float textureRepeatYValue = 1.0f ;

        private float textureOffsetx;
        private float textureOffsety;
        
        private float creaseValue = 45 ;
        private AC3DObject parentObject;

        private ArrayList surfacesList = new ArrayList();
        private string texturePathValue = null ;

        private ArrayList kidsList = new ArrayList();

        /// <summary>
        /// Maps AC3DShapeNodeKey to AC3DShapeNode; filled by organizeSurfaces and never cleared.
        /// </summary>
        private Hashtable shapeNodesTable = new Hashtable ();

        /// <summary>
        /// Placement built by the constructor: rows hold rotation[0..2], [3..5] and [6..8], column
        /// 3 holds the location, and the last row is 0, 0, 0, 1. adjustVertices replaces it with
        /// identity on a node that has no parent.
        /// </summary>
        private Matrix4x4 adjustedMatrix ;

        /// <summary>
        /// Assigned only by adjustVertices on a node that has a parent; stays null on the root.
        /// </summary>
        private Vector3  [] adjustedVerts;

        public Matrix4x4 XYZMat ;
        public Vector3 [] vertices ;
        public Vector2 [] uv ;
        public int    [] triangles;

        
        /// <summary>
        /// Stores the arguments as given and builds adjustedMatrix from them. rotation needs at
        /// least nine entries and location at least three, or the array reads throw. Example:
        /// identity rotation with location {1, 2, 3} gives a matrix that maps the point (0, 0, 0)
        /// to (1, 2, 3).
        /// </summary>
        public AC3DObject(int type, string name, 
                          string textureName, string texturePath,
                          float [] rotation, float [] location, float [][] verts,
                          float textureRepeatX, float textureRepeatY,
                          float textureOffsetx, float textureOffsety,
                          float crease) {
            this.typeValue = type ;
            this.nameValue = name ;
            this.textureNameValue = textureName ;
            this.texturePathValue = texturePath ;
            this.rotationValue = rotation ;
            this.locationValue = location ;
            this.verts = verts ;
            this.textureRepeatXValue = textureRepeatX ;
            this.textureRepeatYValue = textureRepeatY ;
            this.textureOffsetx = textureOffsetx ;
            this.textureOffsety = textureOffsety ;
            this.creaseValue = crease ;

            adjustedMatrix = new Matrix4x4 ();
            adjustedMatrix.m00 = rotation[0];
            adjustedMatrix.m01 = rotation[1];
            adjustedMatrix.m02 = rotation[2];
            adjustedMatrix.m03 = location[0];

            adjustedMatrix.m10 = rotation[3];
            adjustedMatrix.m11 = rotation[4];
            adjustedMatrix.m12 = rotation[5];
            adjustedMatrix.m13 = location[1];

            adjustedMatrix.m20 = rotation[6];
            adjustedMatrix.m21 = rotation[7];
            adjustedMatrix.m22 = rotation[8];
            adjustedMatrix.m23 = location[2];

            adjustedMatrix.m30 = 0;
            adjustedMatrix.m31 = 0;
            adjustedMatrix.m32 = 0;
            adjustedMatrix.m33 = 1;
                        
        }
        
        /// <summary>
        /// Reads the material of the first surface only; an object with no surfaces, such as a
        /// group made by organize(), makes the ArrayList indexer throw.
        /// </summary>
        public int getMaterialIndex () {
            return ((AC3DSurface)surfaces [ 0 ] ).material;
        }
        
        /// <summary>
        /// Also points the surface's back-reference at this object, so a surface belongs to the
        /// last object it was added to.
        /// </summary>
        public virtual void addSurface(AC3DSurface surface) {
            surfacesList.Add(surface);
            surface.parentObject = this ;
        }
        
        /// <summary>
        /// Only appends to the kid list and leaves the kid's parent unset, so callers such as
        /// organize() set it separately.
        /// </summary>
        public virtual void addObject(AC3DObject obj) {
            kidsList.Add(obj);
        }

        /// <summary>
        /// Setting a parent also re-points every kid's parent at this object, and each kid's setter
        /// repeats this below it, so one assignment refreshes the links of the whole subtree. There
        /// is no getter.
        /// </summary>
        public virtual AC3DObject parent {
            set {
                this.parentObject = value ;
                IEnumerator ienumerator = kidsList.GetEnumerator () ;
                while (ienumerator.MoveNext ()) {
                    ((AC3DObject)ienumerator.Current).parent = this;
                }
            }
        }
        
        public virtual string texturePath  {
            get {
                return texturePathValue;
            }
            set {
                texturePathValue = value ;
            }
        }
        
        public virtual ArrayList surfaces  {
            get {
                return surfacesList;
            }
        }
        
        public virtual string textureName  {
            get {
                if (textureNameValue != null) {
                    return this.textureNameValue;
                } else
                {
                    return null;  
                }
            }
        }
        
        public virtual ArrayList kids  {
            get {
                return kidsList;
            }
        }
        
        public virtual int type  {
            get {
                return typeValue;
            }
        }
        
        public virtual float crease  {
            get {
                return creaseValue;
            }
        }
        
        public virtual string name  {
            get {
                if (nameValue == null) {return null;}
                return nameValue;
            }
            set {
                nameValue = value ;
            }
        }
        
        public virtual float [] rotation  {
            get {
                return rotationValue;
            }
        }
        
        public virtual float [] location  {
            get {
                return locationValue;
            }
        }
        
        public virtual float [][] verticies  {
            get {
                return verts;
            }
        }
        
        public virtual float textureRepeatX  {
            get {
                return textureRepeatXValue;
            }
        }
        
        public virtual float textureRepeatY  {
            get {
                return textureRepeatYValue;
            }
        }

        public virtual float textureOffsetX  {
            get {
                return textureOffsetx;
            }
        }
        
        public virtual float textureOffsetY  {
            get {
                return textureOffsety;
            }
        }

        public virtual Matrix4x4 adjustedTransformMatrix  {
            get {
                return adjustedMatrix;
            }
        }
        
        public virtual Vector3 [] adjustedVertices  {
            get {
                return adjustedVerts;
            }
        }
        
        /// <summary>
        /// Walks the subtree depth-first. A node with a parent gets adjustedVerts, with each raw
        /// vertex's first three floats taken as x, y, z and transformed by that node's own matrix
        /// only, not combined with its parent's.
        /// </summary>
        public virtual void adjustVertices () {
            float [][] ov = this.verticies ;
            if (parentObject != null) {
                adjustedVerts = new Vector3 [ov.Length];
                for (int i=0; i < adjustedVerts.Length ; i++) {
                    adjustedVerts[i] = new Vector3 (ov[i][0],
                                                    ov[i][1],
                                                    ov[i][2]);
                    // MultiplyPoint rotates the point, then adds the location column: {1, 0, 0}
                    // with identity rotation and location {0, 0, 2} becomes (1, 0, 2).
                    adjustedVerts [i] = this.adjustedTransformMatrix.MultiplyPoint (adjustedVerts [i]);
                }   
             } else {
                // A root's matrix becomes identity and stays so, even if a parent is assigned
                // later, so parents must be set before the first call.
                adjustedMatrix.m00 = 1;
                adjustedMatrix.m01 = 0;
                adjustedMatrix.m02 = 0;
                adjustedMatrix.m03 = 0;

                adjustedMatrix.m10 = 0;
                adjustedMatrix.m11 = 1;
                adjustedMatrix.m12 = 0;
                adjustedMatrix.m13 = 0;

                adjustedMatrix.m20 = 0;
                adjustedMatrix.m21 = 0;
                adjustedMatrix.m22 = 1;
                adjustedMatrix.m23 = 0;

                adjustedMatrix.m30 = 0;
                adjustedMatrix.m31 = 0;
                adjustedMatrix.m32 = 0;
                adjustedMatrix.m33 = 1;
             }
            
            // The recursion also runs on roots, so calling this on the top object adjusts every
            // descendant.
            IEnumerator ienumerator = kidsList.GetEnumerator ();
            while (ienumerator.MoveNext ()) {
                ((AC3DObject)ienumerator.Current).adjustVertices();
             }
        }

        /// <summary>
        /// Puts this object's surfaces into shape nodes, then does the same for each kid. The key
        /// is built from the surface flags, its material and this object's textureName, but
        /// AC3DShapeNodeKey compares and hashes only the material index. Surfaces sharing a
        /// material therefore share one node even when their two-sided or line flags differ, and
        /// the node keeps the flags of the first such surface. A second call appends every surface
        /// again.
        /// </summary>
        public virtual void organizeSurfaces() {
            IEnumerator ienumerator = surfacesList.GetEnumerator () ;
            while (ienumerator.MoveNext ()) {
                AC3DSurface surf = (AC3DSurface)ienumerator.Current;
                AC3DShapeNodeKey key = new AC3DShapeNodeKey(surf.twoSided, surf.line, surf.material, textureName);
                AC3DShapeNode node = (AC3DShapeNode)shapeNodesTable[key] ;
                if (node == null) {
                    node = new AC3DShapeNode(surf.twoSided, surf.line, surf.material, textureName);
                    shapeNodesTable.Add(key, node);
                    node = (AC3DShapeNode)shapeNodesTable[key] ;
                }
                node.addSurface(surf);
            }
            IEnumerator kids = this.kidsList.GetEnumerator ();
            while (kids.MoveNext ()) {
                ((AC3DObject)kids.Current).organizeSurfaces();
            }
        }

        public virtual void preloadTextures() {
            IEnumerator kids = this.kidsList.GetEnumerator ();
            while (kids.MoveNext ()) {
                ((AC3DObject)kids.Current).preloadTextures();
            }
        }

        
        public virtual Hashtable shapeNodes  {
            get {
                return shapeNodesTable ;
            }
        }

        public virtual void organize (AC3DObject obj) {

        }
                
        /// <summary>
        /// Maps a dotted-name prefix to the group created for it; organize() replaces it with a new
        /// table on every call.
        /// </summary>
        internal Hashtable groupHt = new Hashtable ();
        
        /// <summary>
        /// Scratch list for the new kid order, also replaced on every call.
        /// </summary>
        ArrayList kids1 = new ArrayList ();

        /// <summary>
        /// Regroups kids by the text before the first dot in their names. A kid named wheel.front
        /// moves into a group named wheel and is renamed front; the group is created on first use
        /// with identity rotation, zero location and no vertices, and later kids with that prefix
        /// join it. A name ending in a dot gets the leaf name generated. A name with no dot, or one
        /// starting with a dot, stays a direct kid. Unnamed kids are first named defaultName.
        /// </summary>
        public virtual void organize () {
            
            string parent = string.Empty ;
            string node = string.Empty ; 
            string leaf = string.Empty ;
        
            groupHt = new Hashtable ();

            kids1 = new ArrayList ();

            IEnumerator kidsEnum = kidsList.GetEnumerator ();
            while (kidsEnum.MoveNext ()) {
                AC3DObject obj = (AC3DObject)kidsEnum.Current;
                if (obj.name == null) {
                    obj.name = "defaultName" ;
                }
                node = obj.name ;
                int  dotIndex = node.IndexOf (".");
                if (dotIndex > 0) {
                    parent  = node.Substring (0,dotIndex);
                    if ((dotIndex+1) >= node.Length) {
                        leaf = "generated";
                    } else {
                        leaf = node.Substring (dotIndex+1);
                    }
                    obj.name = leaf;
                    AC3DObject g = (AC3DObject)groupHt [parent];
                    if (g != null) {
                        g.addObject (obj);
                        obj.parent = g;
                    } else {
                        float [] groupRotation = { 1, 0 ,0, 0 ,1, 0, 0, 0, 1};
                        float [] groupLocation = {0, 0, 0}  ;
                        float [][] groupVerticies = new float [0][] ;
                        g = new AC3DObject (AC3DObject.TYPE_GROUP,
                                          parent,  
                                          texturePathValue,
                                          null,
                                          groupRotation,
                                          groupLocation, 
                                          groupVerticies,
                                          1,1,0,0,45);   
                        // The new group's parent link is set here, but it joins this object's kids
                        // only when kidsList is rebuilt after the loop.
                        g.parent = this;
                        g.addObject (obj);
                        obj.parent = g;
                        groupHt.Add (parent,g);
                    }
                } else {
                    kids1.Add (obj);
                }
            }
            // New kid order: ungrouped kids in their original order, followed by the groups in
            // whatever order the Hashtable yields them.
            IEnumerator groupEnum = groupHt.Values.GetEnumerator () ;
            while (groupEnum.MoveNext ()) {
                AC3DObject groupObj = (AC3DObject) groupEnum.Current ;
                kids1.Add (groupObj);
            }

            kidsList.Clear ();
            kidsList.AddRange (kids1);
            kidsEnum = kidsList.GetEnumerator ();
            // Every group kid, including one that was not made here, is organized in turn, so a
            // kid named a.b.c ends up as group a holding group b holding c.
            while (kidsEnum.MoveNext ()) {
                AC3DObject obj = (AC3DObject)kidsEnum.Current;
                if (obj.type == AC3DObject.TYPE_GROUP) {
                    obj.organize ();
                }
            }
        
        }
       
    }
    
    class nodeKeysComp : IEqualityComparer {
        public nodeKeysComp () {
        }

        public new bool Equals (object x, object y) {
            return true ;
        }

        public int GetHashCode (object obj) {
            return  obj.ToString ().ToLower ().GetHashCode ();
        }   
        
    }

    /// <summary>
    /// Bucket of surfaces that organizeSurfaces found under one key; its flags, material and
    /// texture name are fixed when the first such surface creates it.
    /// </summary>
    public class AC3DShapeNode {
        
        private bool     isTwoSided         ;
        private bool     isLine             ;
        private int      materialIndexValue ;
        private string   textureNameValue   ;
                
        private ArrayList surfacesList = new ArrayList ();
        
         public AC3DShapeNode(bool isTwoSided, 
                              bool isLine,
                              int materialIndex, 
                              string textureName) {
             this.isTwoSided         = isTwoSided;
             this.isLine             = isLine;
             this.materialIndexValue = materialIndex;
             this.textureNameValue   = textureName;
        }
        
        public virtual void addSurface(AC3DSurface surface) {
            surfacesList.Add(surface);
        }
        
        public virtual ArrayList surfaces  {
            get {
                return surfacesList;
            }
        }

        public virtual bool twoSided  {
            get {
                return isTwoSided ;
            }
        }
        
        public virtual bool line  {
            get {
                return isLine ;
            }
        }

        public virtual int materialIndex  {
            get {
                return materialIndexValue ;
            }
        }

        public virtual string textureName  {
            get {
                return textureNameValue ;
            }
        }

    }
    
    /// <summary>
    /// Lookup key for shape nodes. Equals compares only materialIndex, and GetHashCode hashes this
    /// class's ToString, which gives a space followed by the index, such as " 3", so the other
    /// three fields never affect a lookup.
    /// </summary>
    public class AC3DShapeNodeKey {

        private bool     isTwoSided = false ;
        private bool     isLine     = false ;
        private int      materialIndex  ;
        private string   textureName        = string.Empty;

        public AC3DShapeNodeKey(bool isTwoSided, bool isLine, int materialIndex, string textureName) {
            this.isTwoSided = isTwoSided;
            this.isLine     = isLine;
            this.materialIndex = materialIndex ;
            this.textureName = textureName;
        }
        
        public string print () {
            return "shapenodekey twosided=" + isTwoSided + " is line=" +  isLine 
                + " mat index=" + materialIndex + " text name=" + textureName;
        }
        
        public override bool Equals (object o) {
            if (!(o is AC3DShapeNodeKey)) {
                return false ;
            }
            AC3DShapeNodeKey ac3DShapeNodeKey = (AC3DShapeNodeKey) o;
            if (this.materialIndex != ac3DShapeNodeKey.materialIndex ) 
                return false;
            return true;
        }
        
        public override int GetHashCode () {
            return this.ToString ().GetHashCode ();
        }
        
        /// <summary>
        /// Declared virtual rather than override, so it hides object.ToString; GetHashCode still
        /// reaches this version because it calls it through the key's own type.
        /// </summary>
        public virtual string ToString () {
            return  " " + materialIndex ;
            
        }
    }

    /// <summary>
    /// One face or line strip: a type code, flags, a material index, vertex references and texture
    /// coordinates.
    /// </summary>
    public class AC3DSurface {
        
        public const int POLYGON     = 0;
        public const int CLOSED_LINE = 1;
        public const int LINE = 2;
        private int    typeValue;
        private bool   twoSidedValue ;
        private bool   shadedValue;
        private int    materialValue;
        public  int [] surfVerts;
        public  float [][] textCoords ;
        private AC3DObject parentObjectValue;

        public AC3DSurface(int type, bool twoSided, bool shaded, 
                           int material ,int [] surfVerts ,float [][] textCoords) {
            this.typeValue = type ;
            this.twoSidedValue = twoSided ;
            this.shadedValue = shaded ;
            this.materialValue = material ;
            this.surfVerts = surfVerts;
            this.textCoords = textCoords ;
        }
        
        public virtual AC3DObject parentObject  {
            get {
                return parentObjectValue;
            }
            
            set {
                this.parentObjectValue = value ;
            }
        }

        public virtual int type {
            get {
                return typeValue;
            }
        }
        
        public virtual bool shaded {
            get {
                return shadedValue;
            }
        }
        
        public virtual int [] vertexReferences {
            get {
                return surfVerts;
            }
        }
        
        public virtual float [][] textureCoordinates {
            get {
                return textCoords;
            }
        }
        
        /// <summary>
        /// Any type other than POLYGON counts as a line, so CLOSED_LINE, LINE and any unknown code
        /// all return true.
        /// </summary>
        public virtual bool line  {
            get {
                if ((type == POLYGON) ) {
                    return false;
                } else {
                    return true ;
                }
            }
        }
        
        public virtual bool twoSided {
            get {
                return twoSidedValue ;
            }
        }

        public virtual int material {
            get {
                return this.materialValue;
            }
        }

        public virtual int vertexReferenceCount {
            get {
                return surfVerts.Length ;
            }
        }

        /// <summary>
        /// Builds a new surface that shares the same surfVerts and textCoords arrays, so an edit
        /// through either shows in both; parentObject is left unset.
        /// </summary>
        public virtual AC3DSurface copy {
            get {
                return new AC3DSurface (type, twoSided, shaded, material, surfVerts, textCoords) ;
            }
        }
    }
}
 
/// <summary>
/// Splits the input once, up front, and then hands out the pieces in order through a cursor.
/// </summary>
public class StringTokenizer {
	
	private string[] parts;

    private int i;

    /// <summary>
    /// Every character of delimiters is a separator, and empty pieces from adjacent separators are
    /// dropped: "a  b,c" with delimiters " ," gives a, b and c. A null str throws.
    /// </summary>
    public StringTokenizer(string str, string delimiters) {
    	char[] delimChars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes (delimiters));
        string[] parts1  = str.Split (delimChars);
        ArrayList parts2 = new ArrayList () ;
        for (int i=0;i<parts1.Length;i=i+1) {
        	if (parts1[i] != string.Empty) {
        		parts2.Add (parts1[i]);
        	}
        }
        parts = (string[]) parts2.ToArray (typeof(string));
	}
    
    /// <summary>
    /// Splits on single spaces only, so tabs stay inside tokens.
    /// </summary>
    public StringTokenizer(string str) : this (str, " ") {}

    public bool hasMoreTokens() {
        return i < parts.Length;
    }

    /// <summary>
    /// Advances the cursor; a call after the last token throws IndexOutOfRangeException.
    /// </summary>
    public string nextToken() {
    	return parts[i++];
    }

    /// <summary>
    /// Returns the total token count, not the number still unread.
    /// </summary>
    public int countTokens() {
    	return parts.Length;
    }
}

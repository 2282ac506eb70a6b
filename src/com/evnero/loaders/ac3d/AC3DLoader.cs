/*
 * Reads an AC3D text file (http://www.inivis.com/ac3d/man/ac3dfileformat.html) into an AC3DModel:
 * the header, the MATERIAL lines in file order, and the OBJECT tree with its vertices and
 * surfaces. An object's lines run up to its "kids n" line, after which its n kid objects follow.
 * When the whole tree is read, the vertices are placed (adjustVertices) and the surfaces are
 * grouped by material (organizeSurfaces).
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace com.evnero.loaders.ac3d
{
	public class AC3DLoader
	{
		// true: the file is a TextAsset under Resources; false: the file is a path on disk
		public static bool assetFlag = false;
		// the folder of the model; its textures are looked up here
		public static string startPath = string.Empty;

		private StringReader reader;

		public AC3DLoader()
		{
		}

		public virtual AC3DModel load(string file)
		{
			string text;
			if (assetFlag)
				text = ((TextAsset)Resources.Load(file)).text;
			else
				text = File.ReadAllText(file);

			reader = new StringReader(text);

			AC3DModel model = new AC3DModel(startPath);

			// "AC3Db": the hex digit after AC3D is the version
			string line = reader.ReadLine().Trim();
			model.header = new AC3DHeader(Convert.ToInt32(line.Substring(4), 16));

			int materialIndex = 0;
			string[] tokens;
			while ((line = reader.ReadLine()) != null)
			{
				tokens = split(line);
				if (tokens.Length == 0)
					continue;
				if (tokens[0] == "MATERIAL")
				{
					model.addMaterial(readMaterial(line, materialIndex));
					materialIndex++;
				}
				else if (tokens[0] == "OBJECT" && model.worldObject == null)
				{
					model.worldObject = readObject(tokens);
				}
			}

			if (model.worldObject != null)
			{
				model.worldObject.adjustVertices();
				model.worldObject.organizeSurfaces();
			}

			return model;
		}

		// MATERIAL "name" rgb r g b amb r g b emis r g b spec r g b shi n trans t
		private AC3DMaterial readMaterial(string line, int index)
		{
			// the name may hold spaces, so the values are read from after its closing quote
			int q = line.LastIndexOf('"');
			string[] tokens = split(q >= 0 ? line.Substring(q + 1) : line);
			int start = q >= 0 ? 0 : 2;

			Color colour = new Color(0f, 0f, 0f);
			Color ambience = new Color(0f, 0f, 0f);
			Color emissive = new Color(0f, 0f, 0f);
			Color specular = new Color(0f, 0f, 0f);
			float shininess = 0f;
			float translucency = 0f;

			for (int i = start; i < tokens.Length; i++)
			{
				switch (tokens[i])
				{
					case "rgb":
						colour = readColour(tokens, i + 1);
						i += 3;
						break;
					case "amb":
						ambience = readColour(tokens, i + 1);
						i += 3;
						break;
					case "emis":
						emissive = readColour(tokens, i + 1);
						i += 3;
						break;
					case "spec":
						specular = readColour(tokens, i + 1);
						i += 3;
						break;
					case "shi":
						shininess = toFloat(tokens[i + 1]);
						i++;
						break;
					case "trans":
						translucency = toFloat(tokens[i + 1]);
						i++;
						break;
				}
			}

			return new AC3DMaterial(index, colour, ambience, emissive, specular, shininess, translucency);
		}

		private Color readColour(string[] tokens, int i)
		{
			return new Color(toFloat(tokens[i]), toFloat(tokens[i + 1]), toFloat(tokens[i + 2]));
		}

		// reads the lines of one object, from the line after "OBJECT type" up to and including
		// its "kids n" line, then its n kids
		private AC3DObject readObject(string[] objectTokens)
		{
			int type = AC3DObject.TYPE_POLY;
			if (objectTokens.Length > 1)
			{
				if (objectTokens[1] == "world") type = AC3DObject.TYPE_WORLD;
				if (objectTokens[1] == "group") type = AC3DObject.TYPE_GROUP;
				if (objectTokens[1] == "light") type = AC3DObject.TYPE_LIGHT;
			}

			string name = null;
			string textureName = null;
			float[] rotation = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			float[] location = { 0, 0, 0 };
			float[][] verts = new float[0][];
			float textureRepeatX = 1;
			float textureRepeatY = 1;
			float textureOffsetX = 0;
			float textureOffsetY = 0;
			float crease = 45;
			ArrayList surfaces = new ArrayList();
			int numKids = 0;

			string line;
			string[] tokens;
			bool done = false;
			while (!done && (line = reader.ReadLine()) != null)
			{
				tokens = split(line);
				if (tokens.Length == 0)
					continue;
				switch (tokens[0])
				{
					case "name":
						name = unquote(line.Trim().Substring(4));
						break;
					case "data":
						skipData(int.Parse(tokens[1], CultureInfo.InvariantCulture));
						break;
					case "texture":
						textureName = unquote(line.Trim().Substring(7));
						break;
					case "texrep":
						textureRepeatX = toFloat(tokens[1]);
						textureRepeatY = toFloat(tokens[2]);
						break;
					case "texoff":
						textureOffsetX = toFloat(tokens[1]);
						textureOffsetY = toFloat(tokens[2]);
						break;
					case "rot":
						rotation = new float[9];
						for (int i = 0; i < 9; i++)
							rotation[i] = toFloat(tokens[i + 1]);
						break;
					case "loc":
						location = new float[3];
						for (int i = 0; i < 3; i++)
							location[i] = toFloat(tokens[i + 1]);
						break;
					case "crease":
						crease = toFloat(tokens[1]);
						break;
					case "numvert":
						verts = new float[int.Parse(tokens[1], CultureInfo.InvariantCulture)][];
						for (int i = 0; i < verts.Length; i++)
						{
							string[] v = split(reader.ReadLine());
							verts[i] = new float[] { toFloat(v[0]), toFloat(v[1]), toFloat(v[2]) };
						}
						break;
					case "numsurf":
						int numSurf = int.Parse(tokens[1], CultureInfo.InvariantCulture);
						for (int i = 0; i < numSurf; i++)
							readSurface(surfaces);
						break;
					case "kids":
						numKids = int.Parse(tokens[1], CultureInfo.InvariantCulture);
						done = true;
						break;
				}
			}

			AC3DObject obj = new AC3DObject(type, name, textureName, startPath, rotation, location, verts,
			                                textureRepeatX, textureRepeatY, textureOffsetX, textureOffsetY, crease);
			foreach (AC3DSurface surface in surfaces)
				obj.addSurface(surface);

			// each kid starts at the next OBJECT line
			int kidsRead = 0;
			while (kidsRead < numKids && (line = reader.ReadLine()) != null)
			{
				tokens = split(line);
				if (tokens.Length == 0 || tokens[0] != "OBJECT")
					continue;
				AC3DObject kid = readObject(tokens);
				obj.addObject(kid);
				kid.parent = obj;
				kidsRead++;
			}

			return obj;
		}

		// SURF 0xNN, mat i, refs n, then n lines "index u v"; adds the polygon's triangles to surfaces
		private void readSurface(ArrayList surfaces)
		{
			int flags = 0;
			int material = 0;
			int[] surfVerts = new int[0];
			float[][] textCoords = new float[0][];

			string line;
			string[] tokens;
			bool done = false;
			while (!done && (line = reader.ReadLine()) != null)
			{
				tokens = split(line);
				if (tokens.Length == 0)
					continue;
				switch (tokens[0])
				{
					case "SURF":
						flags = Convert.ToInt32(tokens[1], 16);
						break;
					case "mat":
						material = int.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "refs":
						int n = int.Parse(tokens[1], CultureInfo.InvariantCulture);
						surfVerts = new int[n];
						textCoords = new float[n][];
						for (int i = 0; i < n; i++)
						{
							string[] r = split(reader.ReadLine());
							surfVerts[i] = int.Parse(r[0], CultureInfo.InvariantCulture);
							textCoords[i] = new float[] { toFloat(r[1]), toFloat(r[2]) };
						}
						done = true;
						break;
				}
			}

			// the low 4 bits are the type (0 polygon, 1 closed line, 2 line), 0x10 is shaded and
			// 0x20 is two-sided; the mesh takes triangles: a polygon becomes a fan of them, a line none
			for (int i = 2; (flags & 0xF) == AC3DSurface.POLYGON && i < surfVerts.Length; i++)
				surfaces.Add(new AC3DSurface(AC3DSurface.POLYGON, (flags & 0x20) != 0, (flags & 0x10) != 0, material,
				                             new int[] { surfVerts[0], surfVerts[i - 1], surfVerts[i] },
				                             new float[][] { textCoords[0], textCoords[i - 1], textCoords[i] }));
		}

		// "data n" is followed by n characters, which may run over several lines
		private void skipData(int n)
		{
			string line = reader.ReadLine();
			if (line == null)
				return;
			int read = line.Length;
			while (read < n && (line = reader.ReadLine()) != null)
				read += 1 + line.Length;
		}

		private static string unquote(string s)
		{
			s = s.Trim();
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
				s = s.Substring(1, s.Length - 2);
			return s;
		}

		private static string[] split(string line)
		{
			return line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static float toFloat(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}

/*
 * One MATERIAL line of an AC3D file. index is the material's position in the file, which is the
 * number that the "mat" line of a surface refers to.
 */
using UnityEngine;

namespace com.evnero.loaders.ac3d
{
	public class AC3DMaterial
	{
		private int indexValue;
		private Color colourValue;
		private Color ambienceValue;
		private Color emissiveValue;
		private Color specularValue;
		private float shininessValue;
		private float translucencyValue;

		public AC3DMaterial(int index, Color colour, Color ambience, Color emissive, Color specular,
		                    float shininess, float translucency)
		{
			indexValue = index;
			colourValue = colour;
			ambienceValue = ambience;
			emissiveValue = emissive;
			specularValue = specular;
			shininessValue = shininess;
			translucencyValue = translucency;
		}

		public virtual int index
		{
			get
			{
				return indexValue;
			}
		}

		// the "rgb" colour; AC3DModel sets it again with the alpha taken from translucency
		public virtual Color colour
		{
			get
			{
				return colourValue;
			}
			set
			{
				colourValue = value;
			}
		}

		public virtual Color ambience
		{
			get
			{
				return ambienceValue;
			}
		}

		public virtual Color emissive
		{
			get
			{
				return emissiveValue;
			}
		}

		public virtual Color specular
		{
			get
			{
				return specularValue;
			}
		}

		// 0 to 128
		public virtual float shininess
		{
			get
			{
				return shininessValue;
			}
		}

		// 0 is opaque, 1 fully transparent
		public virtual float translucency
		{
			get
			{
				return translucencyValue;
			}
		}
	}
}

/*
 * The header of an AC3D file: the first line, "AC3D" followed by one hex digit that gives the
 * format version ("AC3Db" is version 11).
 */
namespace com.evnero.loaders.ac3d
{
	public class AC3DHeader
	{
		private int versionValue;

		public AC3DHeader(int version)
		{
			versionValue = version;
		}

		public virtual int version
		{
			get
			{
				return versionValue;
			}
		}
	}
}

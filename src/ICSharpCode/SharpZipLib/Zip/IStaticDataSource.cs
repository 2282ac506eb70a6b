using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// This interface is used to read static data that doesnt have to be accessed multiple times.
	/// </summary>
	/// <see cref="IDynamicDataSource"/>
	public interface IStaticDataSource
	{
		/// <summary>
		/// Get a Stream containing the required data.
		/// </summary>
		Stream GetSource();
	}
}

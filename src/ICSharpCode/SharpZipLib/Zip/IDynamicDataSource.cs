using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// This interface is used to handle dynamic data as opposed to the static
	/// data handled through <see cref="IStaticDataSource"/>.
	/// </summary>
	public interface IDynamicDataSource
	{
		/// <summary>
		/// Get a <see cref="Stream"/> containing data for a file entry.
		/// </summary>
		/// <param name="entry">The entry to fetch data for.</param>
		/// <param name="name">The name of the entry.</param>
		/// <returns>Returns a <see cref="Stream"/> for the required range of data.</returns>
		Stream GetSource(ZipEntry entry, string name);
	}
}

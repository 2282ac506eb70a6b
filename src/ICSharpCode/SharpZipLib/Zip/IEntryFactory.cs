using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines factory methods for creating new <see cref="ZipEntry"></see> values.
	/// </summary>
	public interface IEntryFactory
	{
		/// <summary>
		/// Create a <see cref="ZipEntry"/> for a file given its name
		/// </summary>
		/// <param name="fileName">The name of the file to create an entry for.</param>
		/// <returns>Returns a <see cref="ZipEntry">file entry</see> based on the fileName passed.</returns>
		ZipEntry MakeFileEntry(string fileName) ;

		/// <summary>
		/// Create a <see cref="ZipEntry"/> for a file given its name
		/// </summary>
		/// <param name="fileName">The name of the file to create an entry for.</param>
		/// <param name="useFileSystem">If true entry detail is set from file system data; otherwise not.</param>
		/// <returns>Returns a <see cref="ZipEntry">file entry</see> based on the fileName passed.</returns>
		ZipEntry MakeFileEntry(string fileName, bool useFileSystem) ;
		
		/// <summary>
		/// Create a <see cref="ZipEntry"/> for a directory.
		/// </summary>
		/// <param name="directoryName">The name of the directory to create an entry for.</param>
		/// <returns>Returns a <see cref="ZipEntry">directory entry</see> based on the name passed.</returns>
		ZipEntry MakeDirectoryEntry(string directoryName);

		/// <summary>
		/// Create a <see cref="ZipEntry"/> for a directory.
		/// </summary>
		/// <param name="directoryName">The name of the directory to create an entry for.</param>
		/// <param name="useFileSystem">If true entry detail is set from file system data; otherwise not.</param>
		/// <returns>Returns a <see cref="ZipEntry">directory entry</see> based on the name passed.</returns>
		ZipEntry MakeDirectoryEntry(string directoryName, bool useFileSystem);

		/// <summary>
		/// Get/set the <see cref="ICSharpCode.SharpZipLib.Core.INameTransform"/> applicable.
		/// </summary>
		INameTransform NameTransform { get; set; }
	}
}

using System;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Delegate invoked during testing an archive.
	/// Directories are not passed to this delegate since only files are tested.
	/// </summary>
	public delegate void ZipTestResultHandler(TestStatus status, string message);
}

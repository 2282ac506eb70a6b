/*
 * Declares the deflate strategy choices: default, filtered, or Huffman-only encoding.
 */
using System;
using ICSharpCode.SharpZipLib.Checksums;

namespace ICSharpCode.SharpZipLib.Zip.Compression {

[Flags]
public enum DeflateStrategy {

	Default     = 0,
	Filtered    = 1,
	HuffmanOnly = 2,

} // enum DeflateStrategy

} // namespace ICSharpCode.SharpZipLib.Zip.Compression

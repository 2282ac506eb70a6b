using System;

namespace ICSharpCode.SharpZipLib.Zip
{

	/// <summary>
	/// Gives compression method codes that can be used in <see cref="ZipEntry.CompressionMethod"/> and <see cref="ZipOutputStream.SetLevel"/>.
	/// These methods are also used as codes in the archive.
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// the stored compression method
		/// </summary>					
		Stored = 0,
		/// <summary>
		/// The deflated compression method
		/// </summary>
		Deflated = 8,
		/// <summary>
		/// Enhanced Deflating compression
		/// </summary>
		Deflate64 = 9,
		/// <summary>
		/// The BZip2 compression method
		/// </summary>
		BZip2 = 11,
		/// <summary>
		/// WinZip AES compression - <see cref="EncryptionAlgorithm">encrypted entries</see> using AES will have
		/// this value in the zip header with the actual compression used stored in the winzip aes extra data.
		/// </summary>
		WinZipAES = 99,
	}

	/// <summary>
	/// Identifies the encryption algorithm used
	/// </summary>
	public enum EncryptionAlgorithm
	{
		/// <summary>
		/// No encryption has been used.
		/// </summary>
		None = 0 ,
		/// <summary>
		/// Encrypted using PKZIP 2.0 or 'classic' encryption.
		/// </summary>
		PkzipClassic = 1,
		/// <summary>
		/// DES encryption has been used.
		/// </summary>
		Des = 0x6601,
		/// <summary>
		/// RC2 encryption was used for encryption.
		/// </summary>
		RC2 = 0x6602,
		/// <summary>
		/// Triple DES encryption with 168 bit keys was used for encryption.
		/// </summary>
		TripleDes168 = 0x6603,
		/// <summary>
		/// Triple DES with 112 bit keys was used for encryption.
		/// </summary>
		TripleDes112 = 0x6609,
		/// <summary>
		/// AES 128 has been used for encryption.
		/// </summary>
		Aes128 = 0x660e,
		/// <summary>
		/// AES 192 has been used for encryption.
		/// </summary>
		Aes192 = 0x660f,
		/// <summary>
		/// AES 256 has been used for encryption.
		/// </summary>
		Aes256 = 0x6610,
		/// <summary>
		/// RC2 corrected has been used for encryption.
		/// </summary>
		RC2Corrected = 0x6702,
		/// <summary>
		/// Blowfish has been used for encryption.
		/// </summary>
		Blowfish = 0x6720,
		/// <summary>
		/// Twofish has been used for encryption.
		/// </summary>
		Twofish = 0x6721,
		/// <summary>
		/// RC4 has been used for encryption.
		/// </summary>
		RC4 = 0x6801,
		/// <summary>
		/// An unknown algorithm has been used for encryption.
		/// </summary>
		Unknown = 0xffff
	}

	/// <summary>
	/// Defines the contents of the general bit flags field for an archive entry.
	/// </summary>
	[Flags]
	public enum GeneralBitFlags
	{
		/// <summary>
		/// Bit 0 if set indicates that the file is encrypted
		/// </summary>
		Encrypted = 0x0001,
		/// <summary>
		/// Bits 1 and 2 - Two bits defining the compression method (only for Method 6 Imploding and 8,9 Deflating)
		/// </summary>
		Method = 0x0006,
		/// <summary>
		/// Bit 3 if set indicates a trailing data descriptor is appended to the entry data
		/// </summary>
		Descriptor = 0x0008,
		/// <summary>
		/// Bit 4 is reserved for use with method 8 for enhanced deflation
		/// </summary>
		ReservedPKware4 = 0x0010,
		/// <summary>
		/// Bit 5 if set indicates the file contains Pkzip compressed patched data.
		/// Requires version 2.7 or greater.
		/// </summary>
		Patched = 0x0020,
		/// <summary>
		/// Bit 6 if set indicates strong encryption has been used for this entry.
		/// </summary>
		StrongEncryption = 0x0040,
		/// <summary>
		/// Bit 7 is currently unused
		/// </summary>
		Unused7 = 0x0080,
		/// <summary>
		/// Bit 8 is currently unused
		/// </summary>
		Unused8 = 0x0100,
		/// <summary>
		/// Bit 9 is currently unused
		/// </summary>
		Unused9 = 0x0200,
		/// <summary>
		/// Bit 10 is currently unused
		/// </summary>
		Unused10 = 0x0400,
		/// <summary>
		/// Bit 11 if set indicates the filename and
		/// comment fields for this file must be encoded using UTF-8.
		/// </summary>
		UnicodeText = 0x0800,
		/// <summary>
		/// Bit 12 is documented as being reserved by PKware for enhanced compression.
		/// </summary>
		EnhancedCompress = 0x1000,
		/// <summary>
		/// Bit 13 if set indicates that values in the local header are masked to hide
		/// their actual values, and the central directory is encrypted.
		/// </summary>
		///	<remarks>
		///	Used when encrypting the central directory contents.
		/// </remarks>
		HeaderMasked = 0x2000,
		/// <summary>
		/// Bit 14 is documented as being reserved for use by PKware
		/// </summary>
		ReservedPkware14 = 0x4000,
		/// <summary>
		/// Bit 15 is documented as being reserved for use by PKware
		/// </summary>
		ReservedPkware15 = 0x8000		
	}

	/// <summary>
	/// Identifies the host system that produced an archive entry.
	/// </summary>
	public enum HostSystemID
	{
		/// <summary>
		/// MS-DOS and OS/2 (FAT / VFAT / FAT32 file systems)
		/// </summary>
		Msdos = 0,
		/// <summary>
		/// Amiga
		/// </summary>
		Amiga = 1,
		/// <summary>
		/// OpenVMS
		/// </summary>
		OpenVms = 2,
		/// <summary>
		/// Unix
		/// </summary>
		Unix = 3,
		/// <summary>
		/// VM/CMS
		/// </summary>
		VMCms = 4,
		/// <summary>
		/// Atari ST
		/// </summary>
		AtariST = 5,
		/// <summary>
		/// OS/2 HPFS
		/// </summary>
		OS2 = 6,
		/// <summary>
		/// Macintosh
		/// </summary>
		Macintosh = 7,
		/// <summary>
		/// Z-System
		/// </summary>
		ZSystem = 8,
		/// <summary>
		/// CP/M
		/// </summary>
		Cpm = 9,
		/// <summary>
		/// Windows NTFS
		/// </summary>
		WindowsNT = 10,
		/// <summary>
		/// MVS
		/// </summary>
		MVS = 11,
		/// <summary>
		/// VSE
		/// </summary>
		Vse = 12,
		/// <summary>
		/// Acorn RISC
		/// </summary>
		AcornRisc = 13,
		/// <summary>
		/// VFAT
		/// </summary>
		Vfat = 14,
		/// <summary>
		/// Alternate MVS
		/// </summary>
		AlternateMvs = 15,
		/// <summary>
		/// BeOS
		/// </summary>
		BeOS = 16,
		/// <summary>
		/// Tandem
		/// </summary>
		Tandem = 17,
		/// <summary>
		/// OS/400
		/// </summary>
		OS400 = 18,
		/// <summary>
		/// OS X (Darwin)
		/// </summary>
		OSX = 19,
		/// <summary>
		/// WinZip AES
		/// </summary>
		WinZipAES = 99,
	}

	/// <summary>
	/// Determines how Zip64 extensions are used when writing entries.
	/// </summary>
	public enum UseZip64 {
 		/// <summary>
		/// Zip64 will not be forced on entries during processing.
		/// </summary>
		/// <remarks>An entry can have this overridden if it knows in advance that it is larger than 4GB.</remarks>
		Off,
		/// <summary>
		/// Force Zip64 for all entries.
		/// </summary>
		/// <remarks>Zip64 record checking later may generate a <see cref="ZipException"/> if sizes are non-zero and under 4GB.</remarks>
		On,
		/// <summary>
		/// Use Zip64 if necessary dynamically.
		/// </summary>
		/// <remarks>In the updating code entries will destination archive will be marked as needing Zip64 if they get bigger
		/// than 4GB or are already 4GB or larger.</remarks>
		Dynamic,
	}

	/// <summary>
	/// Indicates what operation is to be performed next on the archive during a test
	/// </summary>
	public enum TestOperation
	{
		/// <summary>
		/// No indication has been received.
		/// </summary>
		Initialising,
		/// <summary>
		/// <see cref="ZipTestResultHandler"/> Result indication is being sent just before the entry header is checked
		/// </summary>
		EntryHeader,
		/// <summary>
		/// <see cref="ZipTestResultHandler"/> Result indication is being sent just before the entry data is checked
		/// </summary>
		EntryData,
		/// <summary>
		/// <see cref="ZipTestResultHandler"/> Result indication is being sent just before all testing has finished for the current entry
		/// </summary>
		EntryComplete,
		/// <summary>
		/// <see cref="ZipTestResultHandler"/> Result indication is being sent just before further miscellaneous testing is performed.
		/// </summary>
		MiscellaneousTests,
		/// <summary>
		/// <see cref="ZipTestResultHandler"/> Result indication is being sent just as the archive test is completed.
		/// </summary>
		Complete,
	}

	/// <summary>
	/// Strategies available for testing an archive
	/// </summary>
	public enum TestStrategy
	{
		/// <summary>
		/// Find the first error only.
		/// </summary>
		FindFirstError,
		/// <summary>
		/// Find all possible errors.
		/// </summary>
		FindAllErrors,
	}

	/// <summary>
	/// Operations to apply to ZipFile.Update file updating.
	/// </summary>
	public enum FileUpdateMode 
	{
		/// <summary>
		/// Perform all updates on temporary files ensuring that the original file is saved.
		/// </summary>
		Safe,
		/// <summary>
		/// Update the archive directly, which is faster but less safe.
		/// </summary>
		Direct,
	}
}

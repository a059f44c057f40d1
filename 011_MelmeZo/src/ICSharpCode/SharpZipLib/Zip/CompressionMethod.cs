namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Determines how entries are tested to see if they should use Zip64 extensions or not.
	/// </summary>
	public enum UseZip64
	{
		/// <summary>
		/// Zip64 will not be forced on entries during processing.
		/// </summary>
		/// <remarks>An entry can have this overridden it the <see cref="ZipEntry.ForceZip64"></see> has been set.</remarks>
		Off,

		/// <summary>
		/// Zip64 should always be used.
		/// </summary>
		On,

		/// <summary>
		/// #ZipLib will determine use based on entry values when added to archive.
		/// </summary>
		Dynamic,
	}

	/// <summary>
	/// The kind of compression used for an entry in an archive
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// A direct copy of the file contents is held in the archive
		/// </summary>
		Stored       = 0,

		/// <summary>
		/// Compressed using the Deflate algorithm
		/// </summary>
		Deflated     = 8,

		/// <summary>
		/// Compressed using the Deflate64 algorithm
		/// </summary>
		Deflate64    = 9,

		/// <summary>
		/// Compressed using the BZip2 algorithm
		/// </summary>
		BZip2  = 11,

		/// <summary>
		/// WinZip special for AES encryption, Now supported.
		/// </summary>
		WinZipAES   = 99,
	}
}

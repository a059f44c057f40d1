namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Creates tagged data instances from raw extra data.
	/// </summary>
	internal interface ITaggedDataFactory
	{
		/// <summary>
		/// Create tagged data for the given tag from a part of a buffer.
		/// </summary>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
}

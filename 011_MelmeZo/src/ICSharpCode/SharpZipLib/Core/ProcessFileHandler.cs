namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// A delegate invoked during processing of a file.
	/// </summary>
	public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
}

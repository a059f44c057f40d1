namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// A delegate invoked after file processing completes (or fails)
	/// </summary>
	public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
}

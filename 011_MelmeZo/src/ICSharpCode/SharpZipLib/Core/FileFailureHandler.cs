namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// A delegate invoked when a file has been found but isnt matched by file filter
	/// </summary>
	public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);
}

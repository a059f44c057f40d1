namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// A delegate invoked during processing of files found to be a directory.
	/// </summary>
	public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);
}

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// A delegate that is invoked during lengthy file operations
	/// </summary>
	public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}

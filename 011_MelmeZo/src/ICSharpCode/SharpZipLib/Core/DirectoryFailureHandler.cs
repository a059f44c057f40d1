namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// A delegate invoked during directory processing when directory
	/// is not matched by <see cref="IScanFilter">Directory filter</see> 
	/// </summary>
	public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
}

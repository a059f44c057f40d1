namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// A delegate invoked during <see cref="ZipFile">Zip file</see> testing.
	/// </summary>
	public delegate void ZipTestResultHandler(TestStatus status, string message);
}

namespace ICSharpCode.SharpZipLib.Tar
{
		/// <summary>
		/// A delegate invoked when a progress message is generated while writing/extracting
		/// an archive.
		/// </summary>
		public delegate void ProgressMessageHandler(
		    TarArchive archive,
		    TarEntry entry,
		    string message
		);
}

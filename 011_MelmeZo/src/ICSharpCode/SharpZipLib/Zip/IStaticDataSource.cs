using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Represents a source of data that will be evaluated.
	/// </summary>
	public interface IStaticDataSource
	{
		/// <summary>
		/// Get the source of data.
		/// </summary>
		/// <returns>Returns a <see cref="Stream"/> providing data.</returns>
		Stream GetSource();
	}
}

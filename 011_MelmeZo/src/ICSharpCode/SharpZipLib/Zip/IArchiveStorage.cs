using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines facilities for data storage when updating <see cref="ZipFile">Zip file</see> entries.
	/// </summary>
	/// <remarks>Storage is takea as the concept of where updates are stored while they a being made.  
	/// This has nothing to do with the <see cref="IStaticDataSource">entries persistent data storage</see>.</remarks>
	public interface IArchiveStorage
	{
		/// <summary>
		/// Gets a value indicating the update mode applicable to this instance.
		/// </summary>
		FileUpdateMode UpdateMode { get; }

		/// <summary>
		/// Get a temporary output stream.  The created stream will be written from the beginning.
		/// </summary>
		/// <returns>Returns a temporary output <see cref="Stream"/>.</returns>
		Stream GetTemporaryOutput();

		/// <summary>
		/// Convert a temporary output stream to a final stream.
		/// </summary>
		/// <returns>Returns the final output stream to use.</returns>
		Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy of a stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream">stream</see> to copy from.</param>
		/// <returns>Returns a temporary output <see cref="Stream"/> that is a copy of the input.</returns>
		/// <remarks>Positioning may be disturbed as a result of this call.</remarks>
		Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The current stream.</param>
		/// <returns>Returns a stream suitable for direct updating.</returns>
		/// <remarks>If the <paramref name="stream">passed stream</paramref> is suitable for direct
		/// updating this should be returned; otherwise a new stream is returned that is based on the original
		/// but suitable for direct updates.</remarks>
		Stream OpenForDirectUpdate(Stream stream);

		/// <summary>
		/// Dispose the instance.
		/// </summary>
		/// <remarks>Disposes any streams that were allocated.</remarks>
		void Dispose();
	}
}

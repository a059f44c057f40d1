using System.IO;


namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Static disk data source.
	/// </summary>
	class StaticDiskDataSource : IStaticDataSource
	{
		/// <summary>
		/// Initialise a new instance of <see cref="StaticDiskDataSource"/>.
		/// </summary>
		/// <param name="fileName">The file name to use.</param>
		public StaticDiskDataSource(string fileName)
		{
			fileName_ = fileName;
		}

		#region IStaticDataSource Members

		/// <summary>
		/// Get a <see cref="Stream"/> for use.
		/// </summary>
		/// <returns>Returns a new <see cref="Stream"/> for each call.</returns>
		public Stream GetSource()
		{
			// Each call opens a new read-only stream, which the caller owns and must dispose. A
			// missing file throws FileNotFoundException.
			return File.OpenRead(fileName_);
		}

		#endregion

		/// <summary>
		/// Set once in the constructor. The file is not opened until GetSource is called.
		/// </summary>
		string fileName_;
	}

	/// <summary>
	/// Dynamic disk data source.
	/// </summary>
	class DynamicDiskDataSource : IDynamicDataSource
	{
		/// <summary>
		/// Initialise a new instance of <see cref="DynamicDiskDataSource"/>.
		/// </summary>
		public DynamicDiskDataSource()
		{
		}

		#region IDynamicDataSource Members

		/// <summary>
		/// Get a <see cref="Stream"/> for the specified <see cref="ZipEntry"/>
		/// </summary>
		/// <param name="entry">The entry to locate a source for.</param>
		/// <param name="name">The name of the file to open.</param>
		/// <returns>Returns a <see cref="Stream"/> for the requested file.</returns>
		public Stream GetSource(ZipEntry entry, string name)
		{
			// entry is not used and only name picks the file. A null name gives a null stream
			// rather than an exception.
			Stream result = null;
			if (name != null) {
				result = File.OpenRead(name);
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Basic implementation of <see cref="IArchiveStorage"/>
	/// </summary>
	public abstract class BaseArchiveStorage : IArchiveStorage
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseArchiveStorage"/> class.
		/// </summary>
		/// <param name="updateMode">The update mode.</param>
		public BaseArchiveStorage(FileUpdateMode updateMode)
		{
			// The mode is fixed here, because UpdateMode has no setter. Subclasses supply every
			// stream through the abstract members.
			updateMode_ = updateMode;
		}

		#endregion

		#region IArchiveStorage Members
		/// <summary>
		/// Gets a temporary output <see cref="Stream"/> for performing updates on.
		/// </summary>
		public abstract Stream GetTemporaryOutput();

		/// <summary>
		/// Converts a temporary <see cref="Stream"/> to its final form.
		/// </summary>
		/// <returns>Returns a <see cref="Stream"/> that can be used to read
		/// the final storage for the archive.</returns>
		public abstract Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy of the original file.
		/// </summary>
		/// <param name="stream">The input stream.</param>
		/// <returns>Returns a temporary output <see cref="Stream"/> that is a copy of the input.</returns>
		public abstract Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The original source stream.</param>
		/// <returns>Returns a stream suitable for direct updating.</returns>
		/// <remarks>If the implementation cannot offer direct update the original <see cref="Stream">stream</see> is returned.</remarks>
		public abstract Stream OpenForDirectUpdate(Stream stream);

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public abstract void Dispose();
		#endregion

		#region Properties
		/// <summary>
		/// Gets a value indicating how updates to existing zip archives should be performed.
		/// </summary>
		public FileUpdateMode UpdateMode
		{
			get { return updateMode_; }
		}
		#endregion

		#region Instance Fields
		FileUpdateMode updateMode_;
		#endregion
	}
}

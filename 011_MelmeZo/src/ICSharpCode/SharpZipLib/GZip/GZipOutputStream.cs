namespace ICSharpCode.SharpZipLib.GZip
{
	using System;
	using System.IO;
	using ICSharpCode.SharpZipLib.Zip.Compression;
	using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
	using ICSharpCode.SharpZipLib.Checksums;
	
	/// <summary>
	/// This filter stream is used to compress a stream into a "GZIP" stream.
	/// The "GZIP" format is described in rfc1952.
	/// </summary>
	public class GZipOutputStream : DeflaterOutputStream
	{
		/// <summary>  
		/// CRC-32 value for uncompressed data  
		/// </summary>  
		protected Crc32 crc = new Crc32();

		/// <summary>
		/// Creates a GzipOutputStream with the default buffer size
		/// </summary>
		/// <param name="baseOutputStream">
		/// The stream to read data (to be compressed) from
		/// </param>
		public GZipOutputStream(Stream baseOutputStream)
			: this(baseOutputStream, 4096)
		{
		}

    	/// <summary>
    	/// Creates a GZipOutputStream with the specified buffer size
    	/// </summary>
    	/// <param name="baseOutputStream">
    	/// The stream to read data (to be compressed) from
    	/// </param>
    	/// <param name="size">
    	/// Size of the buffer to use
    	/// </param>
    	public GZipOutputStream(Stream baseOutputStream, int size)
    		: base(baseOutputStream, new Deflater(Deflater.DEFAULT_COMPRESSION, true), size)
    	{
    	}

		/// <summary>
		/// Set the compression level.
		/// </summary>
		/// <param name="level">
		/// The new compression level
		/// </param>
		public void SetLevel(int level)
		{
			if ( level < 1 )
			{
				throw new ArgumentOutOfRangeException("level");
			}
			deflater_.SetLevel(level);
		}

		/// <summary>
		/// Get the compression level.
		/// </summary>
		/// <returns>
		/// The current compression level
		/// </returns>
		public int GetLevel()
		{
			return deflater_.GetLevel();
		}
		
		/// <summary>  
		/// Write given buffer to output updating crc  
		/// </summary>  
		/// <param name="buffer">  
		/// Buffer to write  
		/// </param>  
		/// <param name="offset">  
		/// Offset of first byte in buf to write  
		/// </param>  
		/// <param name="count">  
		/// Number of bytes to write  
		/// </param>  
		public override void Write(byte[] buffer, int offset, int count)
		{
			if ( headerWritten_ == false )
			{
				WriteHeader();
			}
			crc.Update(buffer, offset, count);
			base.Write(buffer, offset, count);
			
		}
		
		/// <summary>  
		/// Writes remaining compressed output data to the output stream  
		/// </summary>  
		public override void Close()
		{
			try
			{
				Finish();
			}
			finally
			{
				if ( IsStreamOwner )
				{
					baseOutputStream_.Close();
				}
			}
		}


		/// <summary>  
		/// Writes remaining compressed - or upcompressed if needed - data to the output stream.
		/// </summary>  
		public override void Finish()
		{
			// Close after an explicit Finish writes no second footer.
			if (deflater_.IsFinished)
				return;

			// If no data has been written a header should be added
			if (headerWritten_ == false)
				WriteHeader();

			base.Finish();

			int totalin = deflater_.TotalIn;
			int crcValue = (int) (crc.Value & 0xffffffff);

    		byte[] gzipFooter;
    
    		unchecked {
    			gzipFooter = new byte[] {
    										(byte) crcValue,
    										(byte) (crcValue >> 8),
    										(byte) (crcValue >> 16),
    										(byte) (crcValue >> 24),
    			
    										(byte) totalin,
    										(byte) (totalin >> 8),
    										(byte) (totalin >> 16),
    										(byte) (totalin >> 24),
    			
    									};
    		}
    
    		baseOutputStream_.Write( gzipFooter, 0, gzipFooter.Length );
		}

		void WriteHeader()
		{
			if (headerWritten_ == false)
			{
				headerWritten_ = true;

				int deltaTime = (int)((DateTime.Now.Ticks - new DateTime(1970,1,1).Ticks) / TimeSpan.TicksPerSecond);

				byte[] gzipHeader = {
										// The two magic bytes
										GZipConstants.GZIP_MAGIC >> 8,
										GZipConstants.GZIP_MAGIC & 0xff,

										// The compression type
										Deflater.DEFLATED,

										// The flags (not set)
										0,

										// The modification time
										(byte) deltaTime,
										(byte) (deltaTime >> 8),
										(byte) (deltaTime >> 16),
										(byte) (deltaTime >> 24),

										// The extra flags
										0,

										// The OS type (unknown)
										255
									};

				baseOutputStream_.Write(gzipHeader, 0, gzipHeader.Length);
			}
		}

		private bool headerWritten_;
		
	}
}

using System;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib;

namespace ICSharpCode.SharpZipLib.Zip
{

    /// <summary>
    /// ZipException represents exceptions specific to Zip classes and code.
    /// </summary>
#if !NETCF_1_0
    [Serializable]
#endif
    public class ZipException : SharpZipBaseException
    {
        #region Constructors
#if !NETCF_1_0
        /// <summary>
        /// ZipError constructor.
        /// </summary>
        protected ZipException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            }
#endif

    /// <summary>
    /// Initializes a new instance of the <see cref="ZipException"></see> class.
    /// </summary>
    public ZipException()
    {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="ZipException"></see> class with a specified error message.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    public ZipException(string message)
		: base(message)
    {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="ZipException"></see> class.  
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="exception">The exception that is the cause of the current exception. If the innerException parameter
    /// is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
    public ZipException(string message, Exception exception)
		: base(message, exception)
    {
        }

#endregion
    }
}

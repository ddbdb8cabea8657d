using System;
using System.Runtime.Serialization;

namespace Bravaza.Model.Exceptions
{
	/// <summary>
	/// Exception thrown by a filesystem action.
	/// </summary>
	[Serializable]
	public class FilesystemException : ApplicationException
	{
		/// <summary>
		/// Will be thrown when an existing file cannot be modified to the file of the other client as it is different.
		/// </summary>
		public const int FileExistsException = 10000;

		/// <summary>
		/// Will be thrown when, e.g, an existing file is renamed to an invalid name (e.g. aux).
		/// </summary>
		public const int InvalidNameException = 10001;

		/// <summary>
		/// Will be thrown when a parent of an existing file is deleted to avoid confusion in the filesystem.
		/// </summary>
		public const int ParentDeletedException = 10002;

		/// <summary>
		/// Will be thrown when moving a folder to one of its own subfolders.
		/// </summary>
		public const int NotAllowedException = 10003;

		/// <summary>
		/// Will be thrown when files are too big to be added.
		/// </summary>
		public const int FilesTooBigException = 10004;

        /// <summary>
        /// Will be thrown when the destination folder is in use.
        /// </summary>
        public const int DestinationLocked = 10005;

        /// <summary>
        /// With no message, the base class supplies its own default text.
        /// </summary>
        public FilesystemException(int code) : this(code, null)
        {
        }

	    public FilesystemException(int code, string message) : this(code, message, null)
	    {
	    }

	    /// <summary>
	    /// -1 means no code was given. Every constructor overwrites it.
	    /// </summary>
	    private int _code = -1;

		/// <summary>
		/// Internal, so code outside this assembly cannot attach an inner exception. The codes
		/// start at 10000, above every FaultException constant.
		/// </summary>
		internal FilesystemException(int code, string message, Exception innerException) : base(message, innerException)
		{
			_code = code;
		}

        protected FilesystemException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public int Code
		{
			get { return _code; }
			set { _code = value; }
		}

	}
}

using System;

namespace Bravaza.Model.Exceptions
{
	/// <summary>
	/// Declared at namespace level, so the name Reason is shared across Bravaza.Model.Exceptions.
	/// </summary>
	public enum Reason
	{
		EmailAlreadyRegistered,
		InvalidFormat,
		AliasExist
	}

	/// <summary>
	/// Derives from Exception directly, not ApplicationException. Reason tells which email check
	/// failed.
	/// </summary>
	public class InvalidEmailException : Exception
	{
		// Reason for failing the email validation
		private readonly Reason reason;

		public InvalidEmailException(Reason reason)
		{
			this.reason = reason;
		}

		public InvalidEmailException(string message, Reason reason) : base(message)
		{
			this.reason = reason;
		}

		public InvalidEmailException(string message, Exception innerException, Reason reason) : base(message, innerException)
		{
			this.reason = reason;
		}

		public Reason Reason
		{
			get { return reason; }
		}
	}
}

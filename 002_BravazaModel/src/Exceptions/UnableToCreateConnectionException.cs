/*
 * Two parameterless exception types that carry no message or data, so callers can tell them apart
 * only by their type.
 */
using System;

namespace Bravaza.Model.Exceptions
{
	public class UnableToCreateConnectionException : Exception
	{
		public UnableToCreateConnectionException()
		{
		}
	}

	public class UnabletoDeleteStoreException : Exception
	{
		public UnabletoDeleteStoreException()
		{

		}
	}
}

using System;

namespace norsaFen.Shared.Api
{
	/// <summary>
	/// A failed API call; Message is the server's message where it sent one.
	/// </summary>
	public class ApiException : Exception
	{
		public ApiException(string message) : base(message)
		{
		}

		public ApiException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}

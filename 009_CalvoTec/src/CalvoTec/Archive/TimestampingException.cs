using System;

namespace CalvoTec.Archive
{
    /// <summary>
	/// Represents the exception thrown by timestampers (TimestampAugmentor, TimestampVerifier)
	/// </summary>
	public class TimestampingException : Exception
	{
		/// <summary>
		/// Constructs the TimestampingException instance.
		/// </summary>
		/// <param name="message">Error message.</param>
        public TimestampingException(string message)
            : base(message)
		{
		}
	}
}

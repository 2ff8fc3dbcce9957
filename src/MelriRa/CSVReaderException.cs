using System;

namespace MelriRa
{
	/// <summary>
	/// Summary description for CSVReaderException.
	/// </summary>
	public class CSVReaderException : ApplicationException
	{
		/// <summary>
		/// Carries only a message. No inner exception is kept.
		/// </summary>
		public CSVReaderException( string message ) : base( message )
		{
		}
	}
}

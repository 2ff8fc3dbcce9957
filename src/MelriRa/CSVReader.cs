using System;
using System.IO;
using System.Text;

namespace MelriRa
{
	/// <summary>
	/// Reads an import file line by line. GetCSVLine hands back the whole line as the first
	/// element; the import splits it on ';' itself.
	/// </summary>
	public class CSVReader : IDisposable
	{
		private StreamReader reader;

		/// <summary>
		/// A missing file throws a CSVReaderException.
		/// </summary>
		public CSVReader( string path )
		{
			if( !File.Exists( path ) )
			{
				throw new CSVReaderException( "The file " + path + " doesn't exist!" );
			}
			reader = new StreamReader( path, Encoding.Default, true );
		}

		/// <summary>
		/// Returns the next non-empty line, or null at the end of the file.
		/// </summary>
		public string[] GetCSVLine()
		{
			string line;
			while( ( line = reader.ReadLine() ) != null )
			{
				if( line.Trim().Length > 0 )
				{
					return new string[] { line };
				}
			}
			return null;
		}

		public void Dispose()
		{
			if( reader != null )
			{
				reader.Dispose();
				reader = null;
			}
		}
	}
}

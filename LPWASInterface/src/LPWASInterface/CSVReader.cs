using System;
using System.IO;

namespace LPWASInterface
{
	/// <summary>
	/// Reads a CSV file record by record. A record is one line, returned whole as the only field:
	/// the caller splits it on its own separator. Empty lines are no records.
	/// </summary>
	public class CSVReader : IDisposable
	{
		private StreamReader reader;

		/// <summary>
		/// opens the file; UTF-8 unless a byte order mark says otherwise
		/// </summary>
		public CSVReader(string path)
		{
			reader = new StreamReader(path, System.Text.Encoding.UTF8, true);
		}

		/// <summary>
		/// the next record, null at the end of the file
		/// </summary>
		public string[] GetCSVLine()
		{
			string line;
			while((line = reader.ReadLine()) != null)
			{
				if(line.Trim() != "")
					return new string[] {line};
			}
			return null;
		}

		public void Dispose()
		{
			reader.Dispose();
		}
	}
}

using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mono.Csv;

/// <summary>
/// Reads a CSV TextAsset from Resources. The first row names the columns; every later row becomes
/// one entry of column name to cell text, in file order.
/// </summary>
public class CSVReader {

	public static List<Dictionary<string, object>> Read (string file) {
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>> ();
		TextAsset data = Resources.Load (file) as TextAsset;

		CsvFileReader reader = new CsvFileReader (new StringReader (data.text), EmptyLineBehavior.Ignore);
		List<string> header = new List<string> ();
		if (!reader.ReadRow (header)) {
			return list;
		}
		// A byte order mark left at the start of the text would stick to the first column name.
		header[0] = header[0].TrimStart ('\uFEFF');

		List<string> row = new List<string> ();
		while (reader.ReadRow (row)) {
			Dictionary<string, object> entry = new Dictionary<string, object> ();
			// A short row gets "" for its missing cells; cells past the header are dropped.
			for (int j = 0; j < header.Count; j++) {
				entry[header[j]] = j < row.Count ? row[j] : string.Empty;
			}
			list.Add (entry);
		}
		return list;
	}
}

namespace Mono.Csv
{
	/// <summary>
	/// Reads CSV rows from text. A cell that starts with Quote may hold the delimiter, line breaks
	/// and doubled quotes, which stand for one quote. Lines end with \n, \r\n or \r.
	/// </summary>
	public class CsvFileReader : CsvFileCommon {

		TextReader reader;
		EmptyLineBehavior emptyLineBehavior;

		public CsvFileReader (TextReader reader, EmptyLineBehavior emptyLineBehavior = EmptyLineBehavior.NoColumns)
		{
			this.reader = reader;
			this.emptyLineBehavior = emptyLineBehavior;
		}

		/// <summary>
		/// Fills columns with the next row's cells. Returns false at the end of the text.
		/// </summary>
		public bool ReadRow (List<string> columns)
		{
			columns.Clear ();

			while (true) {
				int next = reader.Peek ();
				if (next == -1) {
					return false;
				}
				if (next != '\r' && next != '\n') {
					break;
				}
				SkipLineEnd ();
				switch (emptyLineBehavior) {
				case EmptyLineBehavior.NoColumns:
					return true;
				case EmptyLineBehavior.EmptyColumn:
					columns.Add (string.Empty);
					return true;
				case EmptyLineBehavior.EndOfFile:
					return false;
				}
			}

			StringBuilder cell = new StringBuilder ();
			bool quoted = false;
			while (true) {
				int c = reader.Read ();
				if (quoted) {
					if (c == -1) {
						// An unclosed quote runs to the end of the text.
						columns.Add (cell.ToString ());
						return true;
					}
					if (c == Quote) {
						if (reader.Peek () == Quote) {
							reader.Read ();
							cell.Append (Quote);
						} else {
							quoted = false;
						}
					} else {
						cell.Append ((char)c);
					}
				} else if (c == Quote && cell.Length == 0) {
					quoted = true;
				} else if (c == Delimiter) {
					columns.Add (cell.ToString ());
					cell.Length = 0;
				} else if (c == -1 || c == '\r' || c == '\n') {
					if (c == '\r' && reader.Peek () == '\n') {
						reader.Read ();
					}
					columns.Add (cell.ToString ());
					return true;
				} else {
					cell.Append ((char)c);
				}
			}
		}

		void SkipLineEnd ()
		{
			if (reader.Read () == '\r' && reader.Peek () == '\n') {
				reader.Read ();
			}
		}
	}
}

/*
 * Base for CSV handling that keeps the delimiter and the quote in the first two slots of
 * SpecialChars, so setting Delimiter or Quote changes that shared array.
 */
using UnityEngine;

namespace Mono.Csv
{
	public abstract class CsvFileCommon {
		const int DelimiterIndex = 0;
		const int QuoteIndex = 1;
		
		protected char[] SpecialChars = new char[] {',', '"', '\r', '\n'};
		
		protected CsvFileCommon ()
		{
		}
		
		public char Delimiter {
			get {return SpecialChars [DelimiterIndex];}
			set {SpecialChars [DelimiterIndex] = value;}
		}
		
		public char Quote {
			get {return SpecialChars [QuoteIndex];}
			set {SpecialChars [QuoteIndex] = value;}
		}
	}
}

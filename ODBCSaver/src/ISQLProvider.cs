/*
 * Supplies a dialect's column type text for integers, dates, booleans, money, decimals and text.
 */
using System;

namespace ODBCSaver
{
	public interface ISQLProvider
	{
		string FixedText{get;}
		string INT{get;}
		string datetime{get;}
		string BOOL{get;}
		string money{get;}
		string LongText{get;}
		string Decimal{get;}
		string UnicodeFixedText{get;}
		string UnicodeLongText{get;}
	}
}

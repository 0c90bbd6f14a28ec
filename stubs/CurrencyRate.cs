// Stand-in for RB.Isor.Common.Lists.CurrencyRate (the maker's list library): the rate is read
// from RM_CURRENCYRATE / RM_CURRENCY.
using System;
using cz.belletix.db;

namespace RB.Isor.Common.Lists
{
	public static class CurrencyRate
	{
		public static decimal GetCurrencyRate(DBLib aDb, string aCurrencyCode, DateTime aDate) { throw new NotImplementedException("issue 3"); }
	}
}

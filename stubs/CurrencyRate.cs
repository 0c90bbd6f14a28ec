// Stand-in for RB.Isor.Common.Lists.CurrencyRate (the maker's list library): the rate is read
// from RM_CURRENCYRATE / RM_CURRENCY.
using System;
using System.Data;
using cz.belletix.db;

namespace RB.Isor.Common.Lists
{
	public static class CurrencyRate
	{
		/// <summary>Kurz meny (kod CZK, EUR...) platny k danemu datu.</summary>
		public static decimal GetCurrencyRate(DBLib aDb, string aCurrencyCode, DateTime aDate)
		{
			const string SQL = "SELECT R.RATE FROM RM_CURRENCYRATE R JOIN RM_CURRENCY C ON (C.IDCURRENCY = R.IDCURRENCY) WHERE C.CODE = @CODE AND @D BETWEEN R.VALIDFROM AND R.VALIDTO";
			ParameterCollection lPm = new ParameterCollection(aDb);
			lPm.AddString("CODE", aCurrencyCode);
			lPm.AddDateTime("D", aDate);
			DataTable lDt = new DataTable();
			aDb.FillDataTable(lDt, SQL, lPm);
			if (lDt.Rows.Count == 0) throw new Exception("Kurz meny " + aCurrencyCode + " k " + aDate.ToString("d.M.yyyy") + " neexistuje.");
			return Convert.ToDecimal(lDt.Rows[0]["RATE"]);
		}
	}
}

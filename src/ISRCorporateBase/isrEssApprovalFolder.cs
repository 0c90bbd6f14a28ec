using System;
using System.Collections.Generic;
using cz.belletix.db;

namespace cz.belletix.ISRCorporateBase
{
	public static class isrEssApprovalFolder
	{
		/// <summary>
		/// Vrati cisla partneru vsech limitu schvalovaciho procesu ("#n" podle IDPARTNER).
		/// </summary>
		public static Dictionary<string, string> GetPartnerNumsForExport(DBLib aDb, long aIdApprovalProcedure) { throw new NotImplementedException("issue 7"); }

		/// <summary>
		/// Zda jsou limity schvalovaciho procesu uvedeny v bookingove hodnote.
		/// </summary>
		public static bool IsProcedureBookingValue(DBLib aDb, long aIdApprovalProcedure) { throw new NotImplementedException("issue 7"); }
	}

	public static class isrCollateralSheetNew
	{
		/// <summary>
		/// Vrati nazvy typu nemovitosti zajisteni daneho typu u polozky dokumentu.
		/// </summary>
		public static string GetTypNemovitosti(DBLib aDb, int aIdList, long aIdDocumentItem, string aCodeLanguage) { throw new NotImplementedException("issue 7"); }
	}
}

/*
 * Two static helpers read limit and collateral data from the database through DBLib queries with
 * bound parameters. The approval-procedure helpers first resolve the procedure's limit document:
 * the approved one if the main procedure is approved, otherwise the folder's current document.
 * They then number that document's limit partners or read the procedure's booking flag. The
 * collateral helper lists distinct property type names for one document item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using cz.belletix.db;
using EldeRio;

namespace cz.belletix.ISRCorporateBase
{
	public static class isrEssApprovalFolder
	{
		/// <summary>
		/// Vrati cisla partneru vsech limitu schvalovaciho procesu ("#n" podle IDPARTNER).
		/// </summary>
		public static Dictionary<string, string> GetPartnerNumsForExport(DBLib aDb, long aIdApprovalProcedure)
		{
			// partneri limitu (cerpajici i spoludluznici) v poradi limitu dokumentu limitu procesu
			const string SQL = "SELECT REL.IDPARTNER FROM ID_CORPLIMITPARTNERREL REL JOIN RM_DOCUMENTITEM DI ON (DI.IDDOCUMENTITEM = REL.IDDOCUMENTITEM) WHERE DI.IDDOCUMENT = @IDDOC AND SYSDATE BETWEEN REL.VALIDFROM AND REL.VALIDTO ORDER BY DI.ORDERNUM, REL.IDCORPLIMITPARTNERRELTYPE, REL.IDCORPLIMITPARTNERREL";
			ParameterCollection pm = new ParameterCollection(aDb);
			// The bound value is the resolved limit document id, not the procedure id, so the
			// items read depend on the procedure's approval state.
			pm.AddLong("IDDOC", GetLimitDocumentId(aDb, aIdApprovalProcedure));
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);

			Dictionary<string, string> rNums = new Dictionary<string, string>();
			foreach (DataRow dr in dt.Rows)
			{
				// Numbers follow query order and count only newly added partners, so they have no
				// gaps. For example, partner ids 7, 9, 7, 4 give 7→#1, 9→#2, 4→#3. No rows gives
				// an empty dictionary.
				if (!rNums.ContainsKey(dr["IDPARTNER"].ToString()))
					rNums.Add(dr["IDPARTNER"].ToString(), "#" + Convert.ToString(rNums.Count + 1));
			}
			return rNums;
		}

		/// <summary>
		/// Zda jsou limity schvalovaciho procesu uvedeny v bookingove hodnote.
		/// </summary>
		public static bool IsProcedureBookingValue(DBLib aDb, long aIdApprovalProcedure)
		{
			const string SQL = "SELECT COUNT(1) FROM RM_APPROVALPROCEDURE WHERE IDAPPROVALPROCEDURE = @IDAP AND BOOKINGVALUE = 'Y'";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			// A missing procedure or any flag other than 'Y' counts zero and returns false.
			return aDb.GetLongResult(SQL, pm) > 0;
		}

		// dokument limitu (C_OLI/001): schvaleny, je-li proces schvalen, jinak aktualni dokument slozky
		private static long GetLimitDocumentId(DBLib aDb, long aIdApprovalProcedure)
		{
			const string SQL = "SELECT IDFOLDER FROM RM_APPROVALPROCEDURE WHERE IDAPPROVALPROCEDURE = @IDAP";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDAP", aIdApprovalProcedure);
			long lIdFolder = aDb.GetLongResult(SQL, pm);
			// The folder comes from the procedure row. The approval state decides which document
			// of that folder is used.
			return DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure) ? DataCore.GetApprovedDocumentId(aDb, lIdFolder, aIdApprovalProcedure, "C_OLI/001") : DataCore.GetFolderDocumentId(aDb, lIdFolder, false, "C_OLI/001");
		}
	}

	public static class isrCollateralSheetNew
	{
		/// <summary>
		/// Vrati nazvy typu nemovitosti zajisteni daneho typu u polozky dokumentu.
		/// </summary>
		public static string GetTypNemovitosti(DBLib aDb, int aIdList, long aIdDocumentItem, string aCodeLanguage)
		{
			const string SQL = "SELECT DISTINCT K.KZTYPENAME FROM ID_CORPLIMITCOLLATERAL C JOIN ID_CORPLIMITCOLLATERALREL R ON (R.IDCORPLIMITCOLLATERAL = C.IDCORPLIMITCOLLATERAL) JOIN ID_KZTYPECODE K ON (K.KZTYPECODE = C.KZTYPKOD) WHERE R.IDDOCUMENTITEM = @IDDI AND C.IDCOLLATERALTYPE = @IDLIST AND SYSDATE BETWEEN C.VALIDFROM AND C.VALIDTO AND SYSDATE BETWEEN R.VALIDFROM AND R.VALIDTO ORDER BY K.KZTYPENAME";
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDI", aIdDocumentItem);
			pm.AddLong("IDLIST", aIdList);
			DataTable dt = new DataTable();
			aDb.FillDataTable(dt, SQL, pm);

			List<string> lNames = new List<string>();
			foreach (DataRow dr in dt.Rows)
				lNames.Add(dr["KZTYPENAME"].ToString());
			// DISTINCT and ORDER BY give unique sorted names joined by ", ". No matching
			// collateral gives an empty string.
			return string.Join(", ", lNames.ToArray());
		}
	}
}

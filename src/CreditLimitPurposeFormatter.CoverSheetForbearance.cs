/*
 * Builds two Word documents for a folder's approval procedure from templates and returns them as
 * docx bytes. Both public methods pick the source document the same way: if
 * IsMainApprovalProcedureApproved is true they take the approved document of this procedure,
 * otherwise the folder's current document, each under a fixed document code. The forbearance
 * document copies two text properties of that document into its template. The cover sheet fills
 * key/value rows from the procedure info and a three-column table of limits.
 * GetFolderProcedureLine supplies the ZAP line to both methods.
 */
using System;
using System.Data;
using cz.belletix.db;

namespace EldeRio
{
	public partial class CreditLimitPurposeFormatter
	{
		/// <summary>
		/// Vytvori dokument forbearance slozky (docx), prazdne pole kdyz slozka zadny nema.
		/// </summary>
		public static byte[] CreateForbearance(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, string aCodeLanguage)
		{
			long lIdDocument = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure) ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_FORB/001") : DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_FORB/001");
			// long.MinValue is the value treated here as "no forbearance document", so the caller
			// gets a zero-length array instead of a docx.
			if (lIdDocument == long.MinValue)
				return new byte[0];

			// textove vlastnosti dokumentu forbearance
			const string SQL = "SELECT P.CODE, V.TEXTVALUE FROM ID_VALUE_VALID V JOIN ID_PROPERTY P ON (P.IDPROPERTY = V.IDPROPERTY) WHERE V.IDDOCUMENT = @IDDOC";
			// All text property rows of the document are loaded in one query and then filtered in
			// memory per code in the loop below.
			ParameterCollection pm = new ParameterCollection(aDb);
			pm.AddLong("IDDOC", lIdDocument);
			DataTable lValues = new DataTable();
			aDb.FillDataTable(lValues, SQL, pm);

			CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_Forbearance");
			lDocx.CreateWord();
			// The procedure info is queried here only for the ZAP line, because this method keeps
			// no table of its own for it.
			lDocx.Substitute(new string[] { "ZAP" }, new string[] { GetFolderProcedureLine(aDb, aIdFolder, DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure)) });
			foreach (string lCode in new string[] { "FB_REASON", "FB_MEASURE" })
			{
				// Select returns every row with that CODE, but only the first is used. If the
				// document has no FB_MEASURE value, SubstituteText still receives an empty string
				// for it.
				DataRow[] lRows = lValues.Select("CODE = '" + lCode + "'");
				lDocx.SubstituteText(lCode, lRows.Length > 0 ? lRows[0]["TEXTVALUE"].ToString() : string.Empty);
			}
			return lDocx.GetDocxFile();
		}

		/// <summary>
		/// Vytvori titulni list exportu (cover sheet overview) jako docx.
		/// </summary>
		public static byte[] CreateCYRENORExportPartForPdf(DBLib aDb, DBLib aDbWf, long aIdFolder, long aIdApprovalProcedure, string aTmpPath, string aCodeLanguage, DateTime aApprovalDate)
		{
			// Loaded once and reused for ZAP, CLOSEDBY and LASTSTEP. Rows[0] is read without a
			// count check, so the procedure must return at least one row, or
			// IndexOutOfRangeException is thrown.
			DataTable lApproval = DataCore.GetApprovalProcedureInfo(aDb, aIdApprovalProcedure);
			long lIdDocument = DataCore.IsMainApprovalProcedureApproved(aDb, aIdApprovalProcedure) ? DataCore.GetApprovedDocumentId(aDb, aIdFolder, aIdApprovalProcedure, "C_OLI/001") : DataCore.GetFolderDocumentId(aDb, aIdFolder, false, "C_OLI/001");

			CreditLimitPurposeFormatter lDocx = new CreditLimitPurposeFormatter("Templ_CoverSheet");
			lDocx.CreateWord();
			// The four key/value rows are all registered before the argument-less Substitute call.
			lDocx.AddKeyValueRow("ZAP", GetFolderProcedureLine(aDb, aIdFolder, lApproval));
			// APPROVALDATE comes from the caller's aApprovalDate, not from the procedure row that
			// the ZAP dates are read from.
			lDocx.AddKeyValueRow("APPROVALDATE", Format2.DateToStringShortSafe(aDb, aApprovalDate));
			lDocx.AddKeyValueRow("CLOSEDBY", lApproval.Rows[0]["CLOSEDBY"].ToString());
			lDocx.AddKeyValueRow("LASTSTEP", lApproval.Rows[0]["LASTSTEPNAME"].ToString());
			lDocx.Substitute();

			// prehled limitu: produkt, typ limitu, castka
			DataTable lOverview = new DataTable("LIM");
			// Columns added by name only are string columns, so the product, limit tree and
			// formatted amount of each limit are stored as text.
			lOverview.Columns.Add("prvni");
			lOverview.Columns.Add("druhy");
			lOverview.Columns.Add("treti");
			// Adds one overview row per limit row, in the order returned. With no limits the table
			// stays empty.
			foreach (DataRow drLimit in DataCore.GetTORTELIXLimits(aDb, lIdDocument, aCodeLanguage).Rows)
				lOverview.Rows.Add(drLimit["PRODUCT"], drLimit["LIMITTREE"], LimitNewForExportTaC(aDb, drLimit));
			lDocx.AddTable("LIM.TEMPL", "LIM", lOverview);
			// The template table and the LIM placemark are removed only after AddTable has used
			// them.
			lDocx.DeleteTableTemplate("LIM.TEMPL");
			lDocx.DeletePlaceMark("LIM");
			return lDocx.GetDocxFile();
		}

		// radek slozky jako ZAP souhrnu: kod slozky, zalozeni - uzavreni schvalovaciho procesu
		private static string GetFolderProcedureLine(DBLib aDb, long aIdFolder, DataTable aApproval)
		{
			// Gives "<folder code>, <CREATEDAT> - <DATECLOSED>" with both dates in short format,
			// reading only the first row of aApproval.
			return DataCore.GetFolderCode(aDb, aIdFolder) + ", " + Format2.DateToStringShortSafe(aDb, aApproval.Rows[0]["CREATEDAT"]) + " - " + Format2.DateToStringShortSafe(aDb, aApproval.Rows[0]["DATECLOSED"]);
		}
	}
}

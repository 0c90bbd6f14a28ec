using System;
using cz.belletix.db;

namespace EldeRio
{
	public partial class CreditLimitPurposeFormatter
	{
		/// <summary>
		/// Vytvori dokument forbearance slozky (docx), prazdne pole kdyz slozka zadny nema.
		/// </summary>
		public static byte[] CreateForbearance(DBLib aDb, long aIdFolder, long aIdApprovalProcedure, string aCodeLanguage) { throw new NotImplementedException("issue 7"); }

		/// <summary>
		/// Vytvori titulni list exportu (cover sheet overview) jako docx.
		/// </summary>
		public static byte[] CreateCYRENORExportPartForPdf(DBLib aDb, DBLib aDbWf, long aIdFolder, long aIdApprovalProcedure, string aTmpPath, string aCodeLanguage, DateTime aApprovalDate) { throw new NotImplementedException("issue 7"); }
	}
}

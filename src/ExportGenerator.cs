using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceProcess;
using cz.belletix.db;
using RB.Isor.Common.Pdf;

namespace EldeRio
{
	/// <summary>
	/// One pass takes at most one request, builds the combined PDF in a per-request temp folder,
	/// and records either the result or the failure.
	/// </summary>
	public class ExportGenerator
	{
		private DBLib  mDb_ESSRCB;
		private DBLib  mDb_WF;
		private Logger mLog;

		private bool   mLogging = false;
		private bool   mDeleteTemps = true;

		public ExportGenerator(DBLib aDb_ESSRCB, DBLib aDb_WF, bool aLogging, bool aDeleteTemps, Logger aLog)
		{
			mDb_ESSRCB	 = aDb_ESSRCB;
			mDb_WF		 = aDb_WF;
			mLogging	 = aLogging;
			mDeleteTemps = aDeleteTemps;
			mLog		 = aLog;
		}


		public void Execute()
		{
			// získání požadavku na export z tabulky REQUESTS
			ExportRequest er = ExportCore.GetNextExportRequest(mDb_ESSRCB);
			// When no request is waiting, the pass does nothing.
			if (er != null) 
			{ 
				if (mLogging) 
				{
					mLog.Write("---------------------------------------------------------------");
					mLog.Write("NEW REQUEST (Type:" + er.ExportType +
									   "; IdFolder:" + er.IdFolder.ToString() + 
									   "; IdApprovalProcedure:" + er.IdApprovalProcedure.ToString()  + ")");
				}
				string tAppTempDir = null;
				try
				{	
					string lAppDir = ExportCore.GetAppDirPath();

					// vytvoření pracovního adresáře tmp
					DateTime	now	 = DateTime.Now;
					// An approved procedure uses its approval date; otherwise the current time is
					// used. This date drives the cover sheet and the EUR rate. An approved
					// procedure without a date makes .Value throw, and the request is recorded as
					// failed.
					DateTime	ApprovalDate   = DataCore.IsMainApprovalProcedureApproved(mDb_ESSRCB, er.IdApprovalProcedure) ? DataCore.GetApprovalDate(mDb_ESSRCB, er.IdApprovalProcedure).Value : now;
					// For example, folder 42 gives "temp/42_<ticks>/". The trailing slash is
					// required because ExportCore appends file names such as "Tmp.pdf" directly,
					// and it is cut off again before every directory call.
					tAppTempDir = Path.Combine(lAppDir, @"temp/" + er.IdFolder.ToString() + "_" + now.Ticks + @"/"); 
					Directory.CreateDirectory(tAppTempDir.Remove(tAppTempDir.Length - 1));

					byte[] lBytes;
					Queue  lExportQueue;
			
					// export ve formátu PDF
					string  ExportLanguageShortcut = string.Empty;
					// The key is format plus type, e.g. "PDF" and "CYRENOR_LOC" give
					// "PDF_CYRENOR_LOC". Only PDF is accepted; LOC types use "CZ" and the others
					// use "ENG".
					switch (er.ExportFormat + "_" + er.ExportType)
					{
						case "PDF_CYRENOR":
						case "PDF_CYRENOR2":
						case "PDF_BIGSHIFT":
							ExportLanguageShortcut = "ENG";
							break;
						case "PDF_CYRENOR_LOC":
						case "PDF_CYRENOR2_LOC":
						case "PDF_BIGSHIFT_LOC":
							ExportLanguageShortcut = "CZ";
							break;
						default:
							throw new Exception("Export type " + er.ExportFormat + "_" + er.ExportType + " is Not implemented!");
					}
					// vytvoření fronty
					lExportQueue = new Queue();
				
					// CoverSheetOverview (dočasně)
					if (mLogging) mLog.Write(" * Generate CoverSheetOverview");
					// The cover sheet is always generated in English, whatever language the
					// request uses.
					lBytes = PdfUtils.PrintWordFileToPdf(CreditLimitPurposeFormatter.CreateCYRENORExportPartForPdf(mDb_ESSRCB, mDb_WF, er.IdFolder, er.IdApprovalProcedure, tAppTempDir, "ENG", ApprovalDate));
					if (lBytes != null) lExportQueue.Enqueue(lBytes);

					// Upozorneni na prekroceni US
					lBytes = er.exportCore.PrintOverSublimitToPdf(mDb_ESSRCB, tAppTempDir, er.IdFolder, er.IdApprovalProcedure, mDeleteTemps, ExportLanguageShortcut, ApprovalDate, mLog);
					if (lBytes != null) lExportQueue.Enqueue(lBytes);
				
					// Vlození vsech příloh exportu
					if (mLogging) mLog.Write(" * Print attachments");
					DataTable tUSDocs = DataCore.GetDocumentUSDocs(mDb_ESSRCB, DataCore.GetFolderDocumentId(mDb_ESSRCB, er.IdFolder, false, "C_PROF/001"), er.IdApprovalProcedure, ExportLanguageShortcut);
					foreach (DataRow tDocument in tUSDocs.Rows)
					{
						if (mLogging) mLog.Write(" -  Open " + tAppTempDir + tDocument["FILENAME"].ToString());
						// For each C_PROF document, sheet 2 is printed before sheet 1.
						lBytes = er.exportCore.PrintUSDocExcelSheetToPdf(mDb_ESSRCB, tAppTempDir, Convert.ToInt64(tDocument["IDUSDOC"]), 2, mDeleteTemps, mLog); // 2 .. Premium compoments
						if (lBytes != null) lExportQueue.Enqueue(lBytes);
						lBytes = er.exportCore.PrintUSDocExcelSheetToPdf(mDb_ESSRCB, tAppTempDir, Convert.ToInt64(tDocument["IDUSDOC"]), 1, mDeleteTemps, mLog); // 1 .. Standardní basis
						if (lBytes != null) lExportQueue.Enqueue(lBytes);
					}
					tUSDocs = DataCore.GetDocumentUSDocs(mDb_ESSRCB, DataCore.GetFolderDocumentId(mDb_ESSRCB, er.IdFolder, false, "C_CRCH/001"), er.IdApprovalProcedure, ExportLanguageShortcut);
					foreach (DataRow tDocument in tUSDocs.Rows)
					{
						if (mLogging) mLog.Write(" -  Open " + tAppTempDir + tDocument["FILENAME"].ToString());
						lBytes = er.exportCore.PrintUSDocToPdf(mDb_ESSRCB, tAppTempDir, Convert.ToInt64(tDocument["IDUSDOC"]), mDeleteTemps, mLog);
						if (lBytes != null) lExportQueue.Enqueue(lBytes);
					}
					tUSDocs = DataCore.GetDocumentUSDocs(mDb_ESSRCB, DataCore.GetFolderDocumentId(mDb_ESSRCB, er.IdFolder, false, "C_CRSS/001"), er.IdApprovalProcedure, ExportLanguageShortcut);
					foreach (DataRow tDocument in tUSDocs.Rows)
					{
						if (mLogging) mLog.Write(" -  Open " + tAppTempDir + tDocument["FILENAME"].ToString());
						lBytes = er.exportCore.PrintUSDocToPdf(mDb_ESSRCB, tAppTempDir, Convert.ToInt64(tDocument["IDUSDOC"]), mDeleteTemps, mLog);
						if (lBytes != null) lExportQueue.Enqueue(lBytes);
					}

					// Executive summary
					if (mLogging) mLog.Write(" * Generate ExecutiveSummary");
					lBytes = er.exportCore.PrintExecutiveSummaryToPdf(mDb_ESSRCB, tAppTempDir, er.IdFolder, er.IdApprovalProcedure, er.ExportType, mDeleteTemps, ExportLanguageShortcut, mLog);
					if (lBytes != null) lExportQueue.Enqueue(lBytes);

					if (mLogging) mLog.Write(" * Merge documents");
					lBytes = er.exportCore.MergePdfDocuments(lExportQueue, mDeleteTemps);
	
					// uložení výsledného exportu do tabulky EXPORTS
					if (mDeleteTemps)
						Directory.Delete(tAppTempDir.Remove(tAppTempDir.Length - 1), true);
					if (mLogging) mLog.Write(" * Save generated export");
					er.exportCore.SaveGeneratedExport(mDb_ESSRCB, er.IdExport, "Export.pdf", "application/pdf", lBytes);
				}
				catch (Exception e)
				{
					if (mLogging)
					{
						mLog.Write("************ ERROR **************");
						mLog.Write(e.Message + "\n" + e.StackTrace);
						mLog.Write("*********************************");
					}
					// The stored message includes the stack trace. If this update throws, the
					// exception leaves Execute, ServiceMain swallows it, and the request stays in
					// state 2.
					er.exportCore.SaveFailedExport(mDb_ESSRCB, er.IdExport, e.Message + "\n" + e.StackTrace);	
					// tAppTempDir is still null if the failure came before it was set;
					// Directory.Exists returns false for null, so nothing is deleted.
					if (mDeleteTemps && Directory.Exists(tAppTempDir))
						Directory.Delete(tAppTempDir.Remove(tAppTempDir.Length - 1), true);
				}
			}
		}
	}

	public static class Format2
	{
		/// <summary>
		/// Determines whether [is valid integer] [the specified number].
		/// </summary>
		/// <param name="number">The number.</param>
		/// <returns>
		///   <c>true</c> if [is valid integer] [the specified number]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValidInteger(string number)
		{
			try
			{
				// A null string converts to 0 and therefore counts as valid.
				Convert.ToInt32(number);
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (FormatException)
			{
				return false;
			}
			catch (OverflowException)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Safe the string for XML.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns></returns>
		public static string SafeStringForXml(string str)
		{
			// Trailing spaces are removed first, so an all-space string becomes "&nbsp;". "&" is
			// escaped before the others so that the entities added afterwards are not escaped
			// again; "A&B " becomes "A&amp;B". A null argument throws.
			str = str.TrimEnd(' ');

			str = str.Replace("&", "&amp;");
			str = str.Replace("<", "&lt;");
			str = str.Replace(">", "&gt;");
			str = str.Replace("'", "&apos;");
			str = str.Replace("\"", "&quot;");

			return (String.IsNullOrEmpty(str)) ? "&nbsp;" : str;
		}

		/// <summary>
		/// Gets the format of the specific
		/// </summary>
		/// <param name="aDb">The db.</param>
		/// <param name="aIdFormat">The format id.</param>
		/// <param name="aRegularExpression">The regular expression.</param>
		/// <param name="aFormatExpression">The format expression.</param>
		private static void GetFormat(DBLib aDb, int aIdFormat, out string aRegularExpression, out string aFormatExpression)
		{
			aRegularExpression = string.Empty;
			aFormatExpression = string.Empty;

			String lSql = "SELECT IDFORMAT, FORMATTYPE, NAME, REGULAREXPRESSION, FORMATEXPRESSION " +
						  "FROM RM_FORMAT " +
						  "WHERE IDFORMAT = @ID";
			DataTable lFormatDT = new DataTable();
			ParameterCollection lParams = new ParameterCollection(aDb);
			lParams.AddLong("ID", aIdFormat);
			aDb.FillDataTable(lFormatDT, lSql, lParams);
			if (lFormatDT.Rows.Count > 0)
			{
				aRegularExpression = lFormatDT.Rows[0]["REGULAREXPRESSION"].ToString();
				aFormatExpression = lFormatDT.Rows[0]["FORMATEXPRESSION"].ToString();
			}
		}


		#region DateToStringShort and DateToStringShortSafe

		/// <summary>
		/// Převede zadané datum (oblast dat: "d.M.yyyy") na string podle definice regionálního formátu data "d.M.yyyy" (např: kratky format data pro locale cs: "d.M.yyyy").
		/// </summary>
		/// <param name="aDb">Objekt představující data report manageru.</param>
		/// <param name="aDate">Datum.</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String DateToStringShortSafe(DBLib aDb, Object aDate)
		{
			if (aDate != null && aDate != DBNull.Value)
			{
				DateTime lDate = ObjectToDateTime(aDate);
				return DateToStringShort(aDb, lDate);
			}
			else
				return String.Empty;
		}

		public static DateTime ObjectToDateTime(Object aDateObject)
		{
			DateTime lDate = DateTime.MinValue;
			switch (String.Intern(aDateObject.GetType().FullName))
			{
				case "System.DateTime":
					lDate = (DateTime)aDateObject;
					break;
				default:
					String lDateString = aDateObject.ToString();
					// Values that are not DateTime are parsed from their ToString text using the
					// current culture. A null argument throws.
					lDate = DateTime.Parse(lDateString);
					break;
			} // switch (String.Intern(aDateObject.GetType().FullName))
			return lDate;

		}
		/// <summary>
		/// Převede zadané datum (oblast dat: "d.M.yyyy") na string podle definice regionálního formátu data "d.M.yyyy" (např: kratky format data pro locale cs: "d.M.yyyy").
		/// </summary>
		/// <param name="aDb">Objekt představující data report manageru.</param>
		/// <param name="aDate">Datum.</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String DateToStringShort(DBLib aDb, DateTime aDate)
		{
			// The fixed pattern "d.M.yyyy" writes day and month without leading zeros.
			return aDate.ToString("d.M.yyyy");
		}

		#endregion

		#region IsValidDate

		/// <summary>
		/// Vrátí informaci, zda je je zadaný řetězec v platném formátu definovaného pro datumový údaj v aktivním jazyku.
		/// </summary>
		/// <param name="aDb">Objekt představující data report manageru.</param>
		/// <param name="aDate">Řetězec obsahující zápis data.</param>
		/// <returns>Je-li řetězec v platném formátu, vrací true, jinak false.</returns>
		public static Boolean IsValidDate(DBLib aDb, String aDate)
		{
			try
			{
				DateTime lDate = StringToDate(aDb, aDate);
			}
			catch (ArgumentNullException)
			{
				return false;
			}
			catch (FormatException)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Vrátí informaci, zda lze zadaný objekt převést na číslo.
		/// </summary>
		/// <param name="aNumber">Objekt obsahující číslo.</param>
		/// <returns>Lze-li objekt převést na číslo, vrací true, jinak false.</returns>
		public static Boolean IsValidNumber(Object aNumber)
		{
			try
			{
				Convert.ToDouble(aNumber);
				return true;
			}
			catch (Exception) //FormatException
			{
				return false;
			}
		}
		
		public static DateTime StringToDate(DBLib aDb, String aDate)
		{
			String[] formats = new String[] { "d.M.yyyy H:mm", "d.M.yyyy" };

			// Accepts "d.M.yyyy" with an optional "H:mm" time. A null string throws
			// ArgumentNullException, which IsValidDate maps to false.
			return DateTime.ParseExact(aDate, formats, null, 
							System.Globalization.DateTimeStyles.AllowInnerWhite  |
							System.Globalization.DateTimeStyles.AllowLeadingWhite |
							System.Globalization.DateTimeStyles.AllowTrailingWhite |
							System.Globalization.DateTimeStyles.NoCurrentDateDefault);
								
		}

		#endregion

		#region NumberToString

		/// <summary>
		/// Převede zadané číslo (oblast hodnot: double) na string v definovaném formatu.
		/// </summary>
		/// <param name="aDb">Objekt představující data report manageru.</param>
		/// <param name="aNumber">Číslo.</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String NumberToString(DBLib aDb, double aNumber)
		{
			try
			{
				System.Globalization.NumberFormatInfo numberInfo = new System.Globalization.NumberFormatInfo();
				// " 3,2" packs the group separator (space), group size 3, decimal separator comma
				// and 2 decimal digits; 1234567.5 prints as "1 234 567,50".
				numberInfo.NumberGroupSeparator				  = (" 3,2".Substring(0, 1));
				numberInfo.NumberGroupSizes					  = new int[] { Convert.ToInt32(" 3,2".Substring(1, 1)) };
				numberInfo.NumberDecimalSeparator			  = (" 3,2".Substring(2, 1));
				numberInfo.NumberDecimalDigits				  = Convert.ToInt32(" 3,2".Substring(3, 1));
				{ 	
					return aNumber.ToString("N", numberInfo);
				}
			} // try
			catch (Exception) // (Exception obecna) 
			{
				return String.Empty;
			}
		}
		/// <summary>
		/// Převede zadané číslo (oblast hodnot: double) na string v definovaném formatu.
		/// </summary>
		/// <param name="aDb">Objekt představující data UCS manageru.</param>
		/// <param name="aNumber">Číslo.</param>
		/// <param name="aDecimalDigits">Počet desetinných míst.</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String NumberToString(DBLib aDb, double aNumber, int aDecimalDigits)
		{
			try
			{
				System.Globalization.NumberFormatInfo numberInfo = new System.Globalization.NumberFormatInfo();
				numberInfo.NumberGroupSeparator = (" 3,2".Substring(0, 1));
				numberInfo.NumberGroupSizes = new int[] { Convert.ToInt32(" 3,2".Substring(1, 1)) };
				numberInfo.NumberDecimalSeparator = (" 3,2".Substring(2, 1));
				numberInfo.NumberDecimalDigits = aDecimalDigits;
				return aNumber.ToString("N", numberInfo);
			} // try
			catch (Exception) // (Exception obecna) 
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Převede zadané číslo na string v definovaném formatu pro výchozí počet desetinných míst.
		/// </summary>
		/// <param name="aDb">Objekt představující data UCS manageru.</param>
		/// <param name="number">Objekt obsahujicí číslo (uvnitř očekává se typ double).</param>
		/// <param name="decimalDigits">Počet desetinných míst.</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String NumberToString(DBLib aDb, Object number, int decimalDigits)
		{
			try
			{
				if (number != null && number != DBNull.Value)
				{
					return NumberToString(aDb, Convert.ToDouble(number), decimalDigits);
				}
				else
					return String.Empty;
			} // try
			catch (Exception ) //FormatException
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Převede zadané číslo na string v definovaném formatu pro výchozí počet desetinných míst.
		/// </summary>
		/// <param name="aDb">Objekt představující data UCS manageru.</param>
		/// <param name="number">Objekt obsahujicí číslo (uvnitř očekává se typ double).</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String NumberToString(DBLib aDb, Object number)
		{
			try
			{
				if (number != null && number != DBNull.Value)
				{
					return NumberToString(aDb, Convert.ToDouble(number));
				}
				else
					return String.Empty;
			} // try
			catch (Exception ) //FormatException
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Převede zadané číslo na string v definovaném formatu počtu desetinných míst a ve formátu
		/// se decimálním oddělovačem na desetinná místa (vyžadováno některýmu xsl implementacím zpracování číselných hodnot jako napr. QtXMLPatterns).
		/// </summary>
		/// <param name="aDb">Objekt představující data report manageru.</param>
		/// <param name="number">Objekt obsahujicí číslo (uvnitř očekává se typ double).</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String NumberToStringR(DBLib aDb, Object number)
		{
			// Only the decimal comma changes; "1 234 567,50" becomes "1 234 567.50", and the space
			// separator stays.
			return Format2.NumberToString(aDb, number).Replace(',', '.');
		}

		/// <summary>
		/// Převede zadané číslo na string v definovaném formatu počtu desetinných míst a ve formátu
		/// se decimálním oddělovačem na desetinná místa (vyžadováno některýmu xsl implementacím zpracování číselných hodnot jako napr. QtXMLPatterns).
		/// </summary>
		/// <param name="aDb">Objekt představující data UCS manageru.</param>
		/// <param name="number">Objekt obsahujicí číslo (uvnitř očekává se typ double).</param>
		/// <param name="decimalDigits">Počet desetinných míst.</param>
		/// <returns>Řetězec ve formatu definovaném funkci.</returns>
		public static String NumberToStringR(DBLib aDb, Object number, int decimalDigits)
		{
			return Format2.NumberToString(aDb, number, decimalDigits).Replace(',', '.');
		}

		#endregion
	}

	public class Logger
	{
		private string mLogFile;
		public Logger(string aFile)
		{
			mLogFile = aFile;
		}

		/// <summary>
		/// Each call opens the file, appends one line prefixed with the local time in
		/// current-culture format, and closes the file again.
		/// </summary>
		public void Write(string aMsg)
		{
			FileStream fs       = null;
			StreamWriter writer = null;
			try
			{
				if (!File.Exists(mLogFile))
					fs = File.Create(mLogFile);
				else
					fs = new FileStream(mLogFile, FileMode.Append, FileAccess.Write);
				writer = new StreamWriter(fs);
				writer.Write(DateTime.Now.ToString());
				writer.Write("    ");
				writer.Write(aMsg);
				writer.Write(writer.NewLine);
			}
			finally
			{
				if (writer != null) writer.Close();
				if (fs != null)     fs.Close();
			}
		}
	}
}

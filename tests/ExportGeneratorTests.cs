using System.Data;
using System.IO;
using System.Linq;
using cz.belletix.db;
using iTextSharp.text.pdf;
using Xunit;

namespace EldeRio.Tests
{
	/// <summary>Cely pozadavek na export tak, jak ho zpracuje sluzba (ExportGenerator.Execute nad seedem).</summary>
	public class ExportGeneratorTests
	{
		private readonly DBLib mDb = Db.Open();
		/// <summary>
		/// Each instance logs to its own temp file, which the assertions read back.
		/// </summary>
		private readonly string mLog = Path.GetTempFileName();

		private DataRow Run(string aExportType, int aIdProcedure = 1)
		{
			// Empties the queue so Execute processes only this request and Rows[0] is that
			// request.
			mDb.ExecuteNonQuery("DELETE FROM ID_EXPORTUAF", null);
			mDb.ExecuteNonQuery("INSERT INTO ID_EXPORTUAF (IDFOLDER, IDAPPROVALPROCEDURE, EXPORTTYPE, EXPORTFORMAT, IDEXPORTSTATE, REQUESTDAT) VALUES (1, " + aIdProcedure + ", '" + aExportType + "', 'PDF', 1, SYSDATE)", null);
			new ExportGenerator(mDb, mDb, true, true, new Logger(mLog)).Execute();
			DataTable lDt = new DataTable();
			mDb.FillDataTable(lDt, "SELECT * FROM ID_EXPORTUAF", null);
			return lDt.Rows[0];
		}

		[Fact]
		public void RequestBecomesMergedPdfInExportOrder()
		{
			string lTemp = Path.Combine(ExportCore.GetAppDirPath(), "temp");
			// Snapshot of the temp folders; the export must remove every working folder it
			// creates.
			string[] lTempsBefore = Directory.GetDirectories(lTemp);
			DataRow lRow = Run("CYRENOR");
			Assert.Equal("3", lRow["IDEXPORTSTATE"].ToString());
			Assert.Equal("Export.pdf", lRow["FILENAME"]);
			byte[] lPdf = (byte[])lRow["FILECONTENT"];
			PdfReader lReader = new PdfReader(lPdf);
			string[] lPages = Enumerable.Range(1, lReader.NumberOfPages).Select(i => PdfTests.Text(lPdf, i)).ToArray();
			// titulni list, registr precerpani (na sirku), listy 2 a 1 C_PROF, C_CRCH, C_CRSS, executive summary, forbearance
			string[] lOrder = { "Cover Sheet Overview", "Přečerpání sublimitů", "Pricing Profitability", "Pricing Summary", "Credit Check", "Rating Report", "Executive Summary", "RORWA p.a. (in bps)", "Forbearance" };
			// The first page index of each heading must be ascending and never -1.
			int[] lFirst = lOrder.Select(t => System.Array.FindIndex(lPages, p => p.Contains(t))).ToArray();
			Assert.Equal(lFirst.OrderBy(i => i), lFirst);
			Assert.DoesNotContain(-1, lFirst);
			// PdfReader page numbers start at 1, hence +1 on the 0-based index.
			Assert.True(lReader.GetPageSizeWithRotation(lFirst[1] + 1).Width > lReader.GetPageSizeWithRotation(lFirst[1] + 1).Height);
			Assert.StartsWith("Forbearance", lPages.Last());
			Assert.Equal(lTempsBefore, Directory.GetDirectories(lTemp));
			string lLogText = File.ReadAllText(mLog);
			Assert.Contains(" * Merge documents", lLogText);
			Assert.Contains(" * Save generated export", lLogText);
		}

		[Fact]
		public void AttachmentsWithoutFileAreLoggedAndLeftOut()
		{
			DataRow lRow = Run("CYRENOR", 2);
			Assert.Equal("3", lRow["IDEXPORTSTATE"].ToString());
			string lLogText = File.ReadAllText(mLog);
			Assert.Contains("ERROR:  Pro IDATTACHMENT: 6 neexistuje IDFILESTORE", lLogText);
			Assert.Contains("ERROR: V ulozisti neni soubor 99", lLogText);
		}

		[Fact]
		public void UnknownExportTypeIsSavedAsFailed()
		{
			DataRow lRow = Run("XYZ");
			Assert.Equal("4", lRow["IDEXPORTSTATE"].ToString());
			// The message names the type with the format prefix, PDF_XYZ.
			Assert.StartsWith("Export type PDF_XYZ is Not implemented!", lRow["GENERATORMSG"].ToString());
			Assert.Contains("************ ERROR **************", File.ReadAllText(mLog));
		}
	}
}

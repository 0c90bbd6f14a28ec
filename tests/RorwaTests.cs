/*
 * Fills the RORWA tables of the analysis-part Word template from folder 1's profitability workbook
 * and checks the result against that workbook. FillRorwaTables is private, so it is invoked
 * through reflection on a second formatter instance that writes into the document of the one whose
 * Word file was created.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using RB.Isor.Common.ExcelUtility;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace EldeRio.Tests
{
	/// <summary>Tabulky RORWA analyticke casti z profitability workbooku (priloha C_OLI/001 schvaleneho procesu 1).</summary>
	public class RorwaTests
	{
		[Fact]
		public void FillRorwaTablesFillsBothTablesFromWorkbook()
		{
			string lTmp = Path.Combine(Path.GetTempPath(), "rorwa_" + System.Guid.NewGuid().ToString("N")) + "/";
			CreditLimitPurposeFormatter lPart = new CreditLimitPurposeFormatter("Templ_ExecutiveSummary_AnalysisPart");
			lPart.CreateWord();
			typeof(CreditLimitPurposeFormatter).GetMethod("FillRorwaTables", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(new CreditLimitPurposeFormatter(), new object[] { Db.Open(), 1L, 1L, lPart, lTmp, true, "ENG", null });

			W.Body lBody;
			using (WordprocessingDocument lDoc = WordprocessingDocument.Open(new MemoryStream(lPart.GetDocxFile()), false))
				lBody = (W.Body)lDoc.MainDocumentPart.Document.Body.CloneNode(true);
			string[][] lRows = lBody.Descendants<W.Table>().Where(t => t.InnerText.Contains("RORWA"))
				.SelectMany(t => t.Elements<W.TableRow>()).Select(r => r.Elements<W.TableCell>().Select(c => c.InnerText).ToArray()).ToArray();

			// Rows of all tables mentioning RORWA are flattened into one list of 18, which fixes
			// the row indexes used below.
			Assert.Equal(18, lRows.Length);
			// No #R_ or #RRW placeholder may remain unreplaced.
			Assert.DoesNotContain("#R_", lBody.InnerText);
			Assert.DoesNotContain("#RRW", lBody.InnerText);
			Assert.False(File.Exists(lTmp + "Profitability.xlsx"));
			// Expected values come from the filestore copy of the workbook, so the test follows
			// its contents.
			using (ExcelFile lXls = new ExcelFile(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../filestore/1/Profitability.xlsx")))
			{
				Assert.Contains(lXls.GetCellValue(3, 1, 1), lBody.InnerText);
				Assert.Equal(new[] { "Net Interest Contribution Asset Side", lXls.GetCellValue(3, 2, 6), lXls.GetCellValue(3, 3, 6), lXls.GetCellValue(3, 4, 6) }, lRows[1]);
				Assert.Equal(new[] { "RORWA p.a. (in bps)", lXls.GetCellValue(3, 2, 39), lXls.GetCellValue(3, 3, 39), lXls.GetCellValue(3, 4, 39) }, lRows[17]);
				Assert.Equal("Client/GCC Profitability Overview(in EUR tsd.)", lRows[9][0]);
				// The header cell joins the fixed label and the workbook value with no separator.
				Assert.Equal("Current Year-1" + lXls.GetCellValue(3, 2, 26), lRows[9][1]);
			}
			Assert.Contains(lBody.Descendants<W.Run>(), r => r.InnerText == "RORWA p.a. (in bps)" && r.RunProperties.RunStyle.Val == "TACb");
		}
	}
}

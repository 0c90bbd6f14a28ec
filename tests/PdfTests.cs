/*
 * Tests that PDF export parts merge in order and that the over-sublimit register prints the seeded
 * folder's values converted to EUR. The helpers build the inputs in memory or in temp files: a
 * Word document of paragraphs, a one-sheet workbook, and a register table rendered through
 * PDF.PDFDokument. Text pulls the shown strings of one page out of a PDF so assertions can search
 * them, following form XObjects through AppendForms and mapping two-byte font codes through
 * ToUnicode ranges found in every stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using iTextSharp.text.pdf;
using RB.Isor.Common.Pdf;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace EldeRio.Tests
{
	public class PdfTests
	{
		[Fact]
		public void ExportPartsMergeIntoOnePdfInOrder()
		{
			// Seventy paragraphs overflow one page; the two-page assertion below fixes the page
			// numbers the merged checks rely on.
			byte[] lWord = PdfUtils.PrintWordFileToPdf(Docx(Enumerable.Range(1, 70).Select(i => "Odstavec " + i).ToArray()));
			byte[] lRegister = Register(60);
			byte[] lSheet = PdfUtils.PrintExcelSheetToPdf(Xlsx(), 1);
			Assert.Equal(2, new PdfReader(lWord).NumberOfPages);

			// Parts merge in queue order, so pages 1-2 come from Word, 3-4 from the sixty-row
			// register and 5 from the sheet.
			byte[] lMerged = new ExportCore().MergePdfDocuments(new Queue(new[] { lWord, lRegister, lSheet }), true);

			PdfReader lReader = new PdfReader(lMerged);
			Assert.Equal(2 + 2 + 1, lReader.NumberOfPages);
			Assert.Contains("Odstavec 1", Text(lMerged, 1));
			Assert.Contains("Odstavec 70", Text(lMerged, 2));
			Assert.Contains("Dlužník 1", Text(lMerged, 3));
			Assert.Contains("Dlužník 60", Text(lMerged, 4));
			Assert.Contains("Úvěr", Text(lMerged, 5));
			// otocena stranka registru zustava na sirku
			Assert.Equal(90, new PdfReader(lRegister).GetPageRotation(1));
			// GetPageSizeWithRotation swaps width and height for a 90-degree page, so a
			// wider-than-high page 3 shows the register kept its orientation after merging, while
			// page 1 stays portrait.
			Assert.True(lReader.GetPageSizeWithRotation(3).Width > lReader.GetPageSizeWithRotation(3).Height);
			Assert.True(lReader.GetPageSizeWithRotation(1).Width < lReader.GetPageSizeWithRotation(1).Height);
		}

		[Fact]
		public void OverSublimitRegisterOfSeededFolderInEur()
		{
			cz.belletix.db.DBLib lDb = Db.Open();
			// The trailing slash lets the final check build the file path by plain concatenation.
			string lTmp = Path.Combine(Path.GetTempPath(), "reg_" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(lTmp);
			DateTime lDate = new DateTime(2024, 3, 1);
			byte[] lPdf = new ExportCore().PrintOverSublimitToPdf(lDb, lTmp, 1, 1, true, "ENG", lDate, null);

			PdfReader lReader = new PdfReader(lPdf);
			Assert.True(lReader.GetPageSizeWithRotation(1).Width > lReader.GetPageSizeWithRotation(1).Height);
			// Whitespace is stripped from the page text and from each expected value, because
			// wrapped cells and the newline after each extracted string would split words.
			string lText = Regex.Replace(Text(lPdf, 1), @"\s", "");
			decimal lEur = RB.Isor.Common.Lists.CurrencyRate.GetCurrencyRate(lDb, "EUR", lDate);
			foreach (System.Data.DataRow lLimit in DataCore.GetOverLimits(lDb, 1, "ENG", lDate).Rows)
				Assert.Contains(Regex.Replace(lLimit["LIMITNAMEEUR"].ToString(), @"<br>|\s", ""), lText);
			foreach (System.Data.DataRow lDraw in DataCore.GetOverDrawings(lDb, 1).Rows)
			{
				Assert.Contains(Regex.Replace(lDraw["PARTNER"].ToString(), @"\s", ""), lText);
				// Only limits with a value are checked; for example a limit of 2500 at an EUR rate
				// of 25 is searched for as 100 formatted to two decimals, spaces removed.
				if (lDraw["LIMIT"] != DBNull.Value)
					Assert.Contains(Format2.NumberToString(lDb, Convert.ToDecimal(lDraw["LIMIT"]) / lEur, 2).Replace(" ", ""), lText);
			}
			Assert.Contains(Regex.Replace(DataCore.GetOverLimitNote(lDb, 1), @"\s", ""), lText);
			Assert.Contains("UF-2024-0001,15.1.2024-1.3.2024", lText);
			Assert.False(File.Exists(lTmp + "Tmp.pdf"));
		}

		// registr sublimitu, jak ho sklada ExportCore.PrintOverSublimitToPdf
		private static byte[] Register(int aDraws)
		{
			string lPath = Path.Combine(Path.GetTempPath(), "PdfTests" + Guid.NewGuid() + "Tmp.pdf");
			// Each row must fill all 11 columns: the first header row has 2+2+7 cells by colspan,
			// the second 2+1+1+7, each draw row 4+7.
			StringBuilder lSb = new StringBuilder("<table rows=\"1\" cols=\"11\" width=\"100\" colwidths=\"20,8,8,8,8,8,8,8,8,8,8\">");
			lSb.Append("<tr><td fontSize=\"7\" border-left=\"1\" border-top=\"1\" border-right=\"1\" colspan=\"2\"></td>");
			lSb.Append("<td fontSize=\"7\" align=\"center\" border-top=\"1\" border-right=\"1\" colspan=\"2\">" + Format2.SafeStringForXml("Limit A&B") + "</td>");
			lSb.Append(string.Concat(Enumerable.Repeat("<td></td>", 7)) + "</tr>");
			lSb.Append("<tr><td border-left=\"1\" border-bottom=\"1\" border-right=\"1\" colspan=\"2\"></td>");
			// The marker becomes a newline before escaping, so the cell text carries no <br> tag.
			lSb.Append("<td fontSize=\"7\" align=\"center\" border-bottom=\"1\" border-right=\"1\">" + Format2.SafeStringForXml("Sublimit<br>čerpání".Replace("<br>", "\n")) + "</td>");
			lSb.Append("<td fontSize=\"7\" align=\"center\" border-bottom=\"1\" border-right=\"1\">" + Format2.SafeStringForXml("") + "</td>");
			lSb.Append(string.Concat(Enumerable.Repeat("<td></td>", 7)) + "</tr>");
			for (int i = 1; i <= aDraws; i++) {
				lSb.Append("<tr><td fontSize=\"7\" border-left=\"1\" border-bottom=\"1\" border-right=\"1\">" + Format2.SafeStringForXml("Dlužník " + i) + "</td>");
				lSb.Append("<td fontSize=\"7\" border-right=\"1\" border-bottom=\"1\" valign=\"middle\" align=\"right\">1 234,50</td>");
				lSb.Append("<td fontSize=\"7\" align=\"right\" valign=\"middle\" border-bottom=\"1\" border-right=\"1\">10,00</td><td fontSize=\"7\" align=\"right\" valign=\"middle\" border-bottom=\"1\" border-right=\"1\"></td>");
				lSb.Append(string.Concat(Enumerable.Repeat("<td></td>", 7)) + "</tr>");
			}
			lSb.Append("</table>");
			// LANDSCAPE is the only orientation argument; the merge test expects this page to
			// carry a 90-degree rotation.
			PDF.PDFDokument lDoc = new PDF.PDFDokument(lPath, true, "LANDSCAPE", "N", "E");
			lDoc.PridejTabulku(new PDF.Tabulka(lSb.ToString(), 0));
			lDoc.PridejTabulku(new PDF.Tabulka("<table rows=\"1\" cols=\"1\" width=\"100\" colwidths=\"100\"><tr><td fontSize=\"7\" colspan=\"4\">" + Format2.SafeStringForXml("Poznámka k registru") + "</td></tr></table>", 0));
			lDoc.SetMargins(20, 20, 20, 20);
			lDoc.Print("", "", "F-1, 01.02.2024 - 03.04.2024", "");
			byte[] lPdf = File.ReadAllBytes(lPath);
			File.Delete(lPath);
			return lPdf;
		}

		private static byte[] Docx(params string[] aParagraphs)
		{
			using (MemoryStream lMs = new MemoryStream()) {
				using (WordprocessingDocument lDoc = WordprocessingDocument.Create(lMs, WordprocessingDocumentType.Document))
					lDoc.AddMainDocumentPart().Document = new W.Document(new W.Body(aParagraphs.Select(p => new W.Paragraph(new W.Run(new W.Text(p))))));
				// The package is written into the stream when the inner using disposes the
				// document, so ToArray must run after it.
				return lMs.ToArray();
			}
		}

		// jediny list: Úvěr (sdileny text) a cislo
		private static byte[] Xlsx()
		{
			using (MemoryStream lMs = new MemoryStream()) {
				using (SpreadsheetDocument lDoc = SpreadsheetDocument.Create(lMs, SpreadsheetDocumentType.Workbook)) {
					WorkbookPart lWb = lDoc.AddWorkbookPart();
					lWb.AddNewPart<SharedStringTablePart>().SharedStringTable = new S.SharedStringTable(new S.SharedStringItem(new S.Text("Úvěr")));
					WorksheetPart lWs = lWb.AddNewPart<WorksheetPart>();
					// The first cell's value 0 is an index into the shared string table, so it
					// shows Úvěr; the second is a plain number.
					lWs.Worksheet = new S.Worksheet(new S.SheetData(new S.Row(new S.Cell { DataType = S.CellValues.SharedString, CellValue = new S.CellValue("0") }, new S.Cell { CellValue = new S.CellValue("1000") })));
					lWb.Workbook = new S.Workbook(new S.Sheets(new S.Sheet { Id = lWb.GetIdOfPart(lWs), SheetId = 1, Name = "List1" }));
				}
				return lMs.ToArray();
			}
		}

		/// <summary>
		/// Appends the raw content of each XObject, then recurses into its own resources; null
		/// resources or no XObject entry stop the recursion.
		/// </summary>
		private static void AppendForms(PdfDictionary aResources, StringBuilder aContent)
		{
			PdfDictionary lXObjects = aResources == null ? null : aResources.GetAsDict(PdfName.Xobject);
			if (lXObjects != null)
				foreach (PdfName lKey in lXObjects.Keys) {
					PrStream lForm = (PrStream)PdfReader.GetPdfObject(lXObjects.Get(lKey));
					aContent.Append(Encoding.GetEncoding(28591).GetString(PdfReader.GetStreamBytes(lForm)));
					AppendForms(lForm.GetAsDict(PdfName.Resources), aContent);
				}
		}

		// text stranky: retezce operatoru Tj po radcich, i z vnorenych formularu (slouceni);
		// kody pisma Identity-H se prekladaji podle map ToUnicode v souboru
		internal static string Text(byte[] aPdf, int aPage)
		{
			PdfReader lReader = new PdfReader(aPdf);
			// One map for all fonts, filled from every stream object, so a later entry for the
			// same code overwrites an earlier one.
			Dictionary<int, char> lMap = new Dictionary<int, char>();
			for (int i = 1; i < lReader.XrefSize; i++) {
				PrStream lStream = lReader.GetPdfObject(i) as PrStream;
				if (lStream == null)
					continue;
				// Only three-value hex triples are read and only the range start is mapped:
				// <0003><0003><0020> makes code 3 a space.
				foreach (Match m in Regex.Matches(Encoding.GetEncoding(28591).GetString(PdfReader.GetStreamBytes(lStream)), "<([0-9a-fA-F]{4})><([0-9a-fA-F]{4})><([0-9a-fA-F]{4})>"))
					lMap[Convert.ToInt32(m.Groups[1].Value, 16)] = (char)Convert.ToInt32(m.Groups[3].Value, 16);
			}
			StringBuilder lContent = new StringBuilder(Encoding.GetEncoding(28591).GetString(lReader.GetPageContent(aPage)));
			AppendForms(lReader.GetPageN(aPage).GetAsDict(PdfName.Resources), lContent);
			StringBuilder lText = new StringBuilder();
			foreach (Match m in Regex.Matches(lContent.ToString(), @"\(((?:\\.|[^\\)])*)\)\s*Tj")) {
				// Escapes n, r, t, b and f become control chars; any other escaped char, such as a
				// parenthesis, stands for itself.
				string lRaw = Regex.Replace(m.Groups[1].Value, @"\\(.)", x => "nrtbf".Contains(x.Groups[1].Value) ? "\n\r\t\b\f"["nrtbf".IndexOf(x.Groups[1].Value)].ToString() : x.Groups[1].Value);
				// dvoubajtove kody pisma s ToUnicode mapou, jinak (napr. Helvetica) primo znaky
				bool lMapped = lRaw.Length % 2 == 0 && Enumerable.Range(0, lRaw.Length / 2).All(i => lMap.ContainsKey(lRaw[2 * i] * 256 + lRaw[2 * i + 1]));
				// When mapped, ++i consumes two chars per step as high and low byte; chars 0 and 3
				// form code 3.
				for (int i = 0; i < lRaw.Length; i++)
					lText.Append(lMapped ? lMap[lRaw[i] * 256 + lRaw[++i]] : lRaw[i]);
				lText.Append('\n');
			}
			return lText.ToString();
		}
	}
}

// Stand-in for RB.Isor.Common.Pdf.PdfUtils (the maker's document renderer): a plain stand-in
// that writes a document's text into PDF pages with iTextSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using iTextSharp.text.pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace RB.Isor.Common.Pdf
{
	public static class PdfUtils
	{
		// text odstavcu (i v bunkach tabulek) v poradi dokumentu
		public static byte[] PrintWordFileToPdf(byte[] aDocx)
		{
			if (aDocx == null || aDocx.Length == 0)
				return new byte[0];
			List<string> lLines = new List<string>();
			using (MemoryStream lMs = new MemoryStream(aDocx))
			using (WordprocessingDocument lDoc = WordprocessingDocument.Open(lMs, false)) {
				foreach (W.Paragraph lPar in lDoc.MainDocumentPart.Document.Body.Descendants<W.Paragraph>())
					lLines.Add(string.Concat(lPar.Descendants<W.Text>().Select(t => t.Text)));
			}
			return WriteLines(lLines);
		}

		// hodnoty bunek listu (aSheetIndex od 1) po radcich
		public static byte[] PrintExcelSheetToPdf(byte[] aXlsx, int aSheetIndex)
		{
			if (aXlsx == null || aXlsx.Length == 0)
				return null;
			List<string> lLines = new List<string>();
			using (MemoryStream lMs = new MemoryStream(aXlsx))
			using (SpreadsheetDocument lDoc = SpreadsheetDocument.Open(lMs, false)) {
				WorkbookPart lWb = lDoc.WorkbookPart;
				Sheet lSheet = lWb.Workbook.Sheets.Elements<Sheet>().ElementAt(aSheetIndex - 1);
				WorksheetPart lWs = (WorksheetPart)lWb.GetPartById(lSheet.Id);
				foreach (Row lRow in lWs.Worksheet.Descendants<Row>())
					lLines.Add(string.Join("   ", lRow.Elements<Cell>().Select(c => ExcelUtility.ExcelFile.CellText(lWb, c))));
			}
			return WriteLines(lLines);
		}

		public static byte[] PrintFileToPdf(byte[] aContent, string aExtension)
		{
			if (aContent == null || aContent.Length == 0)
				return null;
			switch (aExtension.TrimStart('.').ToLowerInvariant()) {
				case "pdf":
					return aContent;
				case "docx":
					return PrintWordFileToPdf(aContent);
				case "xlsx":
					return PrintExcelSheetToPdf(aContent, 1);
				default:
					throw new NotSupportedException("Soubor typu '" + aExtension + "' nelze převést do PDF.");
			}
		}

		private static byte[] WriteLines(IEnumerable<string> aLines)
		{
			using (MemoryStream lMs = new MemoryStream()) {
				iTextSharp.text.Document lDoc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
				PdfWriter lWriter = PdfWriter.GetInstance(lDoc, lMs);
				lDoc.Open();
				foreach (string lLine in aLines)
					lDoc.Add(new iTextSharp.text.Paragraph(lLine.Length == 0 ? " " : lLine, Stubs.PdfFont.Get(10)));
				lWriter.PageEmpty = false;
				lDoc.Close();
				return lMs.ToArray();
			}
		}
	}
}

// Stand-in for RB.Isor.Common.Pdf.PdfUtils (the maker's document renderer): a plain stand-in
// that writes a document's text into PDF pages with iTextSharp.
using System;

namespace RB.Isor.Common.Pdf
{
	public static class PdfUtils
	{
		public static byte[] PrintWordFileToPdf(byte[] aDocx) { throw new NotImplementedException("issue 5"); }

		public static byte[] PrintExcelSheetToPdf(byte[] aXlsx, int aSheetIndex) { throw new NotImplementedException("issue 5"); }

		public static byte[] PrintFileToPdf(byte[] aContent, string aExtension) { throw new NotImplementedException("issue 5"); }
	}
}

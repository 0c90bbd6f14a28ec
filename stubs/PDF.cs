// Stand-in for the maker's PDF library (PDF.PDFDokument, PDF.Tabulka): renders ExportCore's
// table markup into a PDF file with iTextSharp.
using System;

namespace PDF
{
	public class Tabulka
	{
		public Tabulka(string aMarkup, int aIndex) { throw new NotImplementedException("issue 5"); }
	}

	public class PDFDokument
	{
		public PDFDokument(string aPath, bool aNew, string aOrientation, string aArg1, string aArg2) { throw new NotImplementedException("issue 5"); }

		public void PridejTabulku(Tabulka aTable) { throw new NotImplementedException("issue 5"); }

		public void SetMargins(int aLeft, int aRight, int aTop, int aBottom) { throw new NotImplementedException("issue 5"); }

		public void Print(string aFooter1, string aFooter2, string aFooter3, string aFooter4) { throw new NotImplementedException("issue 5"); }
	}
}

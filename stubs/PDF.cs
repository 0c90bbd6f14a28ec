// Stand-in for the maker's PDF library (PDF.PDFDokument, PDF.Tabulka): renders ExportCore's
// table markup into a PDF file with iTextSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PDF
{
	// <table cols colwidths width><tr><td colspan fontSize align valign border-left/top/right/bottom>text</td></tr></table>
	public class Tabulka
	{
		internal readonly PdfPTable mTable;

		public Tabulka(string aMarkup, int aIndex)
		{
			XElement lXml = XElement.Parse(aMarkup.Replace("&nbsp;", "&#160;"), LoadOptions.PreserveWhitespace);
			int lCols = int.Parse(lXml.Attribute("cols").Value);
			mTable = new PdfPTable(lCols);
			mTable.WidthPercentage = lXml.Attribute("width") == null ? 100 : float.Parse(lXml.Attribute("width").Value);
			if (lXml.Attribute("colwidths") != null)
				mTable.SetWidths(lXml.Attribute("colwidths").Value.Split(',').Select(w => float.Parse(w)).ToArray());
			mTable.SpacingAfter = 10;
			foreach (XElement lTr in lXml.Elements("tr")) {
				foreach (XElement lTd in lTr.Elements("td")) {
					PdfPCell lCell = new PdfPCell(new Phrase(lTd.Value, Stubs.PdfFont.Get(lTd.Attribute("fontSize") == null ? 10 : float.Parse(lTd.Attribute("fontSize").Value))));
					lCell.Colspan = Math.Min(lCols, lTd.Attribute("colspan") == null ? 1 : int.Parse(lTd.Attribute("colspan").Value));
					lCell.HorizontalAlignment = (string)lTd.Attribute("align") == "center" ? Element.ALIGN_CENTER : (string)lTd.Attribute("align") == "right" ? Element.ALIGN_RIGHT : Element.ALIGN_LEFT;
					lCell.VerticalAlignment = (string)lTd.Attribute("valign") == "middle" ? Element.ALIGN_MIDDLE : (string)lTd.Attribute("valign") == "bottom" ? Element.ALIGN_BOTTOM : Element.ALIGN_TOP;
					lCell.Border = ((string)lTd.Attribute("border-left") == "1" ? Rectangle.LEFT_BORDER : 0) | ((string)lTd.Attribute("border-top") == "1" ? Rectangle.TOP_BORDER : 0)
						| ((string)lTd.Attribute("border-right") == "1" ? Rectangle.RIGHT_BORDER : 0) | ((string)lTd.Attribute("border-bottom") == "1" ? Rectangle.BOTTOM_BORDER : 0);
					mTable.AddCell(lCell);
				}
				mTable.CompleteRow();
			}
		}
	}

	public class PDFDokument
	{
		private readonly string mPath;
		private readonly bool mLandscape;
		private readonly List<Tabulka> mTables = new List<Tabulka>();
		private float mLeft = 36, mRight = 36, mTop = 36, mBottom = 36;

		// aOrientation "LANDSCAPE" = A4 na sirku, jinak na vysku
		public PDFDokument(string aPath, bool aNew, string aOrientation, string aArg1, string aArg2)
		{
			mPath = aPath;
			mLandscape = aOrientation == "LANDSCAPE";
		}

		public void PridejTabulku(Tabulka aTable)
		{
			mTables.Add(aTable);
		}

		public void SetMargins(int aLeft, int aRight, int aTop, int aBottom)
		{
			mLeft = aLeft; mRight = aRight; mTop = aTop; mBottom = aBottom;
		}

		// zapise dokument do souboru; ctyri texty paticky vedle sebe dole na kazde strance
		public void Print(string aFooter1, string aFooter2, string aFooter3, string aFooter4)
		{
			Document lDoc = new Document(mLandscape ? PageSize.A4.Rotate() : PageSize.A4, mLeft, mRight, mTop, mBottom);
			using (FileStream lFs = new FileStream(mPath, FileMode.Create)) {
				PdfWriter lWriter = PdfWriter.GetInstance(lDoc, lFs);
				lWriter.PageEvent = new Paticka(new[] { aFooter1, aFooter2, aFooter3, aFooter4 });
				lDoc.Open();
				foreach (Tabulka lTable in mTables)
					lDoc.Add(lTable.mTable);
				lWriter.PageEmpty = false;
				lDoc.Close();
			}
		}

		private class Paticka : PdfPageEventHelper
		{
			private readonly string[] mTexts;

			public Paticka(string[] aTexts)
			{
				mTexts = aTexts;
			}

			public override void OnEndPage(PdfWriter aWriter, Document aDoc)
			{
				float lWidth = (aDoc.Right - aDoc.Left) / mTexts.Length;
				for (int i = 0; i < mTexts.Length; i++)
					if (!string.IsNullOrEmpty(mTexts[i]))
						ColumnText.ShowTextAligned(aWriter.DirectContent, Element.ALIGN_LEFT, new Phrase(mTexts[i], Stubs.PdfFont.Get(7)), aDoc.Left + i * lWidth, aDoc.Bottom / 2, 0);
			}
		}
	}
}

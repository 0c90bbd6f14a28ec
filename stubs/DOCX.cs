// Stand-in for cz.belletix.OpenXML (the maker's DOCX template engine), on DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Data;
using cz.belletix.OpenXML.LibXLSX.DOCX;

namespace cz.belletix.OpenXML.LibXLSX.DOCX
{
	public enum BorderStyle { none, single, thick, dotted, dashed, @double }

	public class Text
	{
		public string TextContent;
		public string StyleName;
	}

	public class Row
	{
		public Text[] Texts;
	}

	public class Paragraph
	{
		public Row[] Rows;
	}

	public class CellBorder
	{
		public BorderStyle top;
	}
}

namespace cz.belletix.OpenXML
{
	public class DOCX
	{
		public DOCX(string aTempDir, string aTemplateDir, string aTemplateName) { throw new NotImplementedException("issue 4"); }

		public DOCX(string aTempDir, byte[] aContent) { throw new NotImplementedException("issue 4"); }

		public string SessionID { get { throw new NotImplementedException("issue 4"); } }

		public void Substitute(Dictionary<string, string> aValues) { throw new NotImplementedException("issue 4"); }

		public void AddTable(string aTemplateName, string aPlaceMark, DataTable aData, bool aHeader) { throw new NotImplementedException("issue 4"); }

		public void AddTableRow(string aPlaceMark, string[] aTexts, CellBorder[] aBorders, bool aCopyLastBorder) { throw new NotImplementedException("issue 4"); }

		public void AddTableRowShade(string aPlaceMark, string[] aTexts, CellBorder[] aBorders, bool aCopyLastBorder, string aShade) { throw new NotImplementedException("issue 4"); }

		public void DeleteTableTemplate(string aTemplateName) { throw new NotImplementedException("issue 4"); }

		public void DeleteTableRowTemplate(string aTemplateName) { throw new NotImplementedException("issue 4"); }

		public void AddText(string aPlaceMark, string[] aTexts) { throw new NotImplementedException("issue 4"); }

		public void AddText(string aPlaceMark, Paragraph[] aParagraphs) { throw new NotImplementedException("issue 4"); }

		public bool CheckBookmarks(string[] aNames) { throw new NotImplementedException("issue 4"); }

		public void InsertBeforePlacemark(DOCX aOther, string aBookmark, string aPlaceMark) { throw new NotImplementedException("issue 4"); }

		public void SetParagraphStyle(string aPlaceMark, string aStyleName) { throw new NotImplementedException("issue 4"); }

		public void DeletePlaceMark(string aPlaceMark) { throw new NotImplementedException("issue 4"); }

		public byte[] GetOpenXMLFile() { throw new NotImplementedException("issue 4"); }
	}
}

// Stand-in for RB.Isor.Common.ExcelUtility.ExcelFile (the maker's Excel reader), on DocumentFormat.OpenXml:
// GetCellValue(sheet, column, row), all 1-based, sheet = position in the workbook; empty cell = "".
using System;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace RB.Isor.Common.ExcelUtility
{
	public class ExcelFile : IDisposable
	{
		private readonly SpreadsheetDocument mDoc;

		public ExcelFile(string aPath)
		{
			mDoc = SpreadsheetDocument.Open(aPath, false);
		}

		public string GetCellValue(int aSheet, int aColumn, int aRow)
		{
			WorkbookPart lWb = mDoc.WorkbookPart;
			Sheet lSheet = lWb.Workbook.Sheets.Elements<Sheet>().ElementAt(aSheet - 1);
			Worksheet lWs = ((WorksheetPart)lWb.GetPartById(lSheet.Id)).Worksheet;
			string lRef = ColumnName(aColumn) + aRow;
			Cell lCell = lWs.Descendants<Cell>().FirstOrDefault(c => c.CellReference == lRef);
			return lCell == null ? string.Empty : CellText(lWb, lCell);
		}

		// text bunky: sdileny retezec, inline retezec nebo hodnota
		internal static string CellText(WorkbookPart aWb, Cell aCell)
		{
			if (aCell.DataType != null && aCell.DataType.Value == CellValues.InlineString)
				return aCell.InlineString.InnerText;
			string lValue = aCell.CellValue == null ? string.Empty : aCell.CellValue.Text;
			if (aCell.DataType != null && aCell.DataType.Value == CellValues.SharedString)
				return aWb.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(lValue)).InnerText;
			return lValue;
		}

		private static string ColumnName(int aColumn)
		{
			string lName = string.Empty;
			for (; aColumn > 0; aColumn = (aColumn - 1) / 26)
				lName = (char)('A' + (aColumn - 1) % 26) + lName;
			return lName;
		}

		public void Dispose()
		{
			mDoc.Dispose();
		}
	}
}

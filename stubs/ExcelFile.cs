// Stand-in for RB.Isor.Common.ExcelUtility.ExcelFile (the maker's Excel reader), on DocumentFormat.OpenXml.
using System;

namespace RB.Isor.Common.ExcelUtility
{
	public class ExcelFile : IDisposable
	{
		public ExcelFile(string aPath) { throw new NotImplementedException("issue 6"); }

		public string GetCellValue(int aSheet, int aColumn, int aRow) { throw new NotImplementedException("issue 6"); }

		public void Dispose() { throw new NotImplementedException("issue 6"); }
	}
}

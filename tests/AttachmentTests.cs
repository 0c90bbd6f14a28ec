using System;
using System.Configuration;
using System.IO;
using RB.Isor.Common.ExcelUtility;
using Xunit;

namespace EldeRio.Tests
{
	public class AttachmentTests
	{
		private static string StoredFile(string aId, string aName)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["FileStoreDirectory"], aId, aName);
		}

		[Fact]
		public void WriteUSDocToFileWritesAttachmentIntoExportTempFolder()
		{
			string lLog = Path.GetTempFileName();
			string lPath = Path.Combine(Path.GetTempPath(), "5_" + DateTime.Now.Ticks + "/");
			try {
				string lFile = new ExportCore().WriteUSDocToFile(Db.Open(), lPath, 5, new Logger(lLog));
				Assert.Equal(Path.Combine(lPath, "Analysis.docx"), lFile);
				Assert.Equal(File.ReadAllBytes(StoredFile("5", "Analysis.docx")), File.ReadAllBytes(lFile));
				Assert.Contains("File: (id:5) Analysis.docx", File.ReadAllText(lLog));
			} finally {
				File.Delete(lLog);
				if (Directory.Exists(lPath))
					Directory.Delete(lPath, true);
			}
		}

		[Theory]
		[InlineData(6, "ERROR:  Pro IDATTACHMENT: 6 neexistuje IDFILESTORE")]
		[InlineData(7, "ERROR: V ulozisti neni soubor 99")]
		public void GetUSDocFileContentLogsAndGivesEmptyArrayWithoutFile(long aIdAttachment, string aError)
		{
			string lLog = Path.GetTempFileName();
			try {
				string lFileName;
				byte[] lContent = new ExportCore().GetUSDocFileContent(Db.Open(), aIdAttachment, out lFileName, new Logger(lLog));
				Assert.Empty(lContent);
				Assert.Contains(aError, File.ReadAllText(lLog));
			} finally {
				File.Delete(lLog);
			}
		}

		[Fact]
		public void GetCellValueReadsStringsNumbersAndEmptyCellsBySheetPosition()
		{
			using (ExcelFile lRorwa = new ExcelFile(StoredFile("1", "Profitability.xlsx"))) {
				Assert.Equal("RORWA Client Profitability - Alfa Steel a.s.", lRorwa.GetCellValue(3, 1, 1));
				Assert.Equal("Calculated 15.01.2024 by Corporate Pricing", lRorwa.GetCellValue(3, 1, 2));
				Assert.Equal("2022", lRorwa.GetCellValue(3, 2, 5));
				Assert.Equal("13980.25", lRorwa.GetCellValue(3, 4, 6));
				Assert.Equal("Trading Income", lRorwa.GetCellValue(3, 1, 33));
				Assert.Equal(string.Empty, lRorwa.GetCellValue(3, 2, 1));
				Assert.Equal(string.Empty, lRorwa.GetCellValue(3, 2, 40));
			}
			using (ExcelFile lPricing = new ExcelFile(StoredFile("2", "Pricing.xlsx"))) {
				Assert.Equal("1.85", lPricing.GetCellValue(1, 2, 2));
				Assert.Equal("142", lPricing.GetCellValue(2, 2, 2));
			}
		}
	}
}

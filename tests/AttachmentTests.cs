/*
 * Tests how ExportCore exports attachments from the file store. Attachment 5 must be written into
 * a fresh temp folder as a byte-for-byte copy of the stored Analysis.docx and noted in the log.
 * Attachments 6 and 7 must give an empty array and an ERROR line in the log. Each test deletes its
 * log file, and its folder if one exists, in finally.
 */
using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace EldeRio.Tests
{
	public class AttachmentTests
	{
		/// <summary>
		/// Uses the same layout as the file store: FileStoreDirectory under the application folder,
		/// then the store id as a subfolder.
		/// </summary>
		private static string StoredFile(string aId, string aName)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["FileStoreDirectory"], aId, aName);
		}

		[Fact]
		public void WriteUSDocToFileWritesAttachmentIntoExportTempFolder()
		{
			string lLog = Path.GetTempFileName();
			// Ticks make the folder name unique per run. The trailing slash is part of the path
			// handed to WriteUSDocToFile.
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

		/// <summary>
		/// Attachment 6 has no IDFILESTORE. For attachment 7 the expected text names store id 99,
		/// whose folder holds no file, so that message is the file store's own error after the
		/// ERROR prefix.
		/// </summary>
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
	}
}

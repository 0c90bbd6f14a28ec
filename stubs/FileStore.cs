// Stand-in for RB.Isor.Common.Services.FileStore (the maker's file store service): the files
// are kept in the folder that the App.config setting FileStoreDirectory names (relative to the
// application folder unless rooted); file store id N is the single file in FileStoreDirectory/N/.
using System;
using System.Configuration;
using System.IO;

namespace RB.Isor.Common.Services
{
	public static class FileStore
	{
		public static bool GetFile(int aIdFileStore, out string aFileName, out int aMimeType, out string aMimeTypeName, out byte[] aContent, out string aErrorMessage)
		{
			string lDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["FileStoreDirectory"], aIdFileStore.ToString());
			string[] lFiles = Directory.Exists(lDir) ? Directory.GetFiles(lDir) : new string[0];
			aFileName = string.Empty;
			aMimeType = 0;
			aMimeTypeName = string.Empty;
			aContent = new byte[0];
			aErrorMessage = null;
			if (lFiles.Length == 0) {
				aErrorMessage = "V ulozisti neni soubor " + aIdFileStore + " (" + lDir + ")";
				return false;
			}
			aFileName = lFiles[0];
			aMimeTypeName = Path.GetExtension(aFileName).TrimStart('.');
			aContent = File.ReadAllBytes(aFileName);
			return true;
		}
	}
}

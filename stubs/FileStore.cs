// Stand-in for RB.Isor.Common.Services.FileStore (the maker's file store service): the files
// are kept in the folder that the App.config setting FileStoreDirectory names.
using System;

namespace RB.Isor.Common.Services
{
	public static class FileStore
	{
		public static bool GetFile(int aIdFileStore, out string aFileName, out int aMimeType, out string aMimeTypeName, out byte[] aContent, out string aErrorMessage) { throw new NotImplementedException("issue 6"); }
	}
}

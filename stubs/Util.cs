// Stand-in for cz.belletix.isor.Utils.Util (the maker's utility library).
using System.IO;

namespace cz.belletix.isor.Utils
{
	public static class Util
	{
		// novy prazdny docasny soubor (volajici si ho smaze a zmeni mu priponu)
		public static string GetTempPathName()
		{
			return Path.GetTempFileName();
		}
	}
}

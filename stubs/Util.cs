// Stand-in for cz.belletix.isor.Utils.Util (the maker's utility library).
using System;

namespace cz.belletix.isor.Utils
{
	public static class Util
	{
		public static string GetTempPathName() { throw new NotImplementedException("issue 5"); }
	}
}

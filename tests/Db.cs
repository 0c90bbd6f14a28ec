using System.Configuration;
using cz.belletix.db;
using Xunit;

// testy sdileji jednu databazi, proto bezi po jednom
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EldeRio.Tests
{
	/// <summary>Pripojeni testu k databazi ESSRCB z App.config (db/mariadb.sh --fresh ji naplni).</summary>
	static class Db
	{
		public static DBLib Open()
		{
			// Without an ESSRCB entry in App.config, lConn is null and the next line throws
			// NullReferenceException.
			ConnectionStringSettings lConn = ConfigurationManager.ConnectionStrings["ESSRCB"];
			return DBLib.CreateDBLib(lConn.ProviderName, string.Empty, lConn.ConnectionString);
		}
	}
}

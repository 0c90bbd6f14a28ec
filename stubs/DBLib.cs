// Stand-in for cz.belletix.db (the maker's database library): DBLib and ParameterCollection
// on MySqlConnector against MariaDB; every session runs in sql_mode=ORACLE.
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace cz.belletix.db
{
	public class DBLib
	{
		private readonly string mConnectionString;

		private DBLib(string aConnectionString)
		{
			mConnectionString = aConnectionString;
		}

		public static DBLib CreateDBLib(string aProviderName, string aUnused, string aConnectionString)
		{
			return new DBLib(aConnectionString);
		}

		private MySqlCommand Open(string aSql, ParameterCollection aParams)
		{
			MySqlConnection lConn = new MySqlConnection(mConnectionString);
			lConn.Open();
			using (MySqlCommand lMode = new MySqlCommand("SET SESSION sql_mode=ORACLE", lConn))
				lMode.ExecuteNonQuery();
			MySqlCommand lCmd = new MySqlCommand(aSql, lConn);
			if (aParams != null)
				foreach (MySqlParameter lPar in aParams.Parameters)
					lCmd.Parameters.Add(lPar);
			return lCmd;
		}

		public void FillDataTable(DataTable aTable, string aSql, ParameterCollection aParams)
		{
			using (MySqlCommand lCmd = Open(aSql, aParams))
			using (lCmd.Connection)
			using (MySqlDataAdapter lAdapter = new MySqlDataAdapter(lCmd))
				lAdapter.Fill(aTable);
		}

		public int ExecuteNonQuery(string aSql, ParameterCollection aParams)
		{
			using (MySqlCommand lCmd = Open(aSql, aParams))
			using (lCmd.Connection)
				return lCmd.ExecuteNonQuery();
		}

		private object Scalar(string aSql, ParameterCollection aParams)
		{
			using (MySqlCommand lCmd = Open(aSql, aParams))
			using (lCmd.Connection)
				return lCmd.ExecuteScalar();
		}

		public long GetLongResult(string aSql, ParameterCollection aParams)
		{
			object lRes = Scalar(aSql, aParams);
			return lRes == null || lRes == DBNull.Value ? 0 : Convert.ToInt64(lRes);
		}

		public string GetResult(string aSql, ParameterCollection aParams)
		{
			object lRes = Scalar(aSql, aParams);
			return lRes == null || lRes == DBNull.Value ? null : lRes.ToString();
		}
	}

	public class ParameterCollection
	{
		internal readonly List<MySqlParameter> Parameters = new List<MySqlParameter>();

		public ParameterCollection(DBLib aDb)
		{
		}

		private void AddValue(string aName, MySqlDbType aType, object aValue)
		{
			MySqlParameter lPar = new MySqlParameter("@" + aName, aType);
			lPar.Value = aValue ?? DBNull.Value;
			Parameters.Add(lPar);
		}

		public void AddLong(string aName, object aValue)
		{
			AddValue(aName, MySqlDbType.Int64, aValue == null || aValue == DBNull.Value ? (object)DBNull.Value : Convert.ToInt64(aValue));
		}

		public void AddInt(string aName, int aValue) { AddValue(aName, MySqlDbType.Int32, aValue); }

		public void AddString(string aName, string aValue) { AddValue(aName, MySqlDbType.VarChar, aValue); }

		public void AddDateTime(string aName, DateTime aValue) { AddValue(aName, MySqlDbType.DateTime, aValue); }

		public void Add(string aName, byte[] aValue) { AddValue(aName, MySqlDbType.LongBlob, aValue); }
	}
}

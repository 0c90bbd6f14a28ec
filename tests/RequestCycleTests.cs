/*
 * Checks the life of export requests in ID_EXPORTUAF: two queued rows are taken one at a time by
 * GetNextExportRequest, then one is saved as generated and the other as failed. The table is
 * emptied first so only these rows can be picked, and State reads a row back by id to assert each
 * step.
 */
using System;
using System.Data;
using cz.belletix.db;
using Xunit;

namespace EldeRio.Tests
{
	public class RequestCycleTests
	{
		[Fact]
		public void RequestGoesFromQueuedToGeneratedOrFailed()
		{
			DBLib lDb = Db.Open();
			lDb.ExecuteNonQuery("DELETE FROM ID_EXPORTUAF", null);
			// Both rows start in state 1; the one with the earlier REQUESTDAT is expected back
			// first.
			lDb.ExecuteNonQuery("INSERT INTO ID_EXPORTUAF (IDFOLDER, IDAPPROVALPROCEDURE, EXPORTTYPE, EXPORTFORMAT, IDEXPORTSTATE, REQUESTDAT) VALUES (7, 8, 'CYRENOR', 'PDF', 1, TIMESTAMP '2026-01-01 10:00:00')", null);
			lDb.ExecuteNonQuery("INSERT INTO ID_EXPORTUAF (IDFOLDER, IDAPPROVALPROCEDURE, EXPORTTYPE, EXPORTFORMAT, IDEXPORTSTATE, REQUESTDAT) VALUES (9, 10, 'BIGSHIFT', 'PDF', 1, TIMESTAMP '2026-01-02 10:00:00')", null);

			ExportRequest lFirst = ExportCore.GetNextExportRequest(lDb);
			Assert.Equal(7, lFirst.IdFolder);
			Assert.Equal(8, lFirst.IdApprovalProcedure);
			Assert.Equal("CYRENOR", lFirst.ExportType);
			// Taking a request moves it to state 2 at once, which is why the third call returns
			// null.
			Assert.Equal("2", State(lDb, lFirst.IdExport)["IDEXPORTSTATE"].ToString());
			ExportRequest lSecond = ExportCore.GetNextExportRequest(lDb);
			Assert.Equal(9, lSecond.IdFolder);
			Assert.Null(ExportCore.GetNextExportRequest(lDb));

			lFirst.exportCore.SaveGeneratedExport(lDb, lFirst.IdExport, "Export.pdf", "application/pdf", new byte[] { 1, 2, 3 });
			DataRow lRow = State(lDb, lFirst.IdExport);
			Assert.Equal("3", lRow["IDEXPORTSTATE"].ToString());
			Assert.Equal("Export.pdf", lRow["FILENAME"]);
			Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])lRow["FILECONTENT"]);
			Assert.Equal(3, Convert.ToInt32(lRow["FILELENGTH"]));

			lSecond.exportCore.SaveFailedExport(lDb, lSecond.IdExport, "chyba");
			lRow = State(lDb, lSecond.IdExport);
			Assert.Equal("4", lRow["IDEXPORTSTATE"].ToString());
			Assert.Equal("chyba", lRow["GENERATORMSG"]);
			Assert.NotEqual(DBNull.Value, lRow["GENERATEDAT"]);
		}

		private static DataRow State(DBLib aDb, long aId)
		{
			DataTable lDt = new DataTable();
			ParameterCollection lPars = new ParameterCollection(aDb);
			lPars.AddLong("ID", aId);
			aDb.FillDataTable(lDt, "SELECT * FROM ID_EXPORTUAF WHERE IDEXPORTUAF = @ID", lPars);
			// Rows[0] throws when no row has the id.
			return lDt.Rows[0];
		}
	}
}

/*
 * Runs as a Windows service that reads settings and two database connection strings from the
 * application config, then starts a worker thread that waits a configured number of seconds
 * between export runs. OnStart builds the database objects, the shutdown event and the thread.
 * ServiceMain loops, and on each timeout it builds an ExportGenerator with those objects. OnStop
 * sets the shared event and waits up to ten seconds for the loop to return.
 */
using System;
using System.Threading;
using System.ServiceProcess;
using System.Configuration;
using System.IO;
using cz.belletix.db;

namespace EldeRio
{
	public class EldeRio : ServiceBase
	{
        protected Thread               mThread;
		/// <summary>
		/// Set by OnStop and waited on by ServiceMain, so the worker's wait ends as soon as a stop
		/// is requested.
		/// </summary>
		protected ManualResetEvent     mShutDownEvent;

		protected TimeSpan             mDelay;
		/// <summary>
		/// Delay in whole seconds, parsed from the WinServiceDelay setting.
		/// </summary>
		protected int                  mWinServiceDelay;

		protected DBLib                mDb_ESSRCB;
        protected DBLib                mDb_WF;
		private Logger				   mLog;

		private bool mLogging = false;
		private bool mDeleteTemps = true;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public EldeRio()
		{
			InitializeComponent();
		}

		protected override void OnStart(string[] aArgs)
		{
			// nekdy se nedari servisu predat parametr 1 nebo 0 pro cteni konfiguracniho souboru,
			// takze se pro jistotu chvili pocka
			System.Threading.Thread.Sleep(10000);

			// Only the exact value "1" turns logging on, so a missing key leaves it off and mLog
			// stays null.
			mLogging = ConfigurationManager.AppSettings["Logging"] == "1";
			// A missing key sets this to false, overriding the field's initial true.
			mDeleteTemps = ConfigurationManager.AppSettings["DeleteTemps"] == "1";

			if (mLogging)
			{
				String tLogPath = Path.Combine(ExportCore.GetAppDirPath(), ConfigurationManager.AppSettings["LogFilePath"]);
				mLog = new Logger(tLogPath);
				mLog.Write("*** Start of Service ***");
			}

			// Each step below updates this phase text, so the catch can log which step failed.
			string lLabel = "";
			try
			{
				lLabel = "nacteni konfigurace";
				ConnectionStringSettings lConnection = ConfigurationManager.ConnectionStrings["ESSRCB"];
				ConnectionStringSettings lConnection2 = ConfigurationManager.ConnectionStrings["WF"];
				if (lConnection == null) throw new Exception("Connection string ESSRCB must be specified in configuration file.");
				if (lConnection2 == null) throw new Exception("Connection string WF must be specified in configuration file.");

                lLabel = "Ziskani objektu připojení k DB (" + lConnection + ")";
				mDb_ESSRCB = DBLib.CreateDBLib(lConnection.ProviderName, string.Empty, lConnection.ConnectionString);
				lLabel = "Ziskani objektu připojení k DB (" + lConnection2 + ")";
                mDb_WF = DBLib.CreateDBLib(lConnection2.ProviderName, string.Empty, lConnection2.ConnectionString);

				string lWSDelay = ConfigurationManager.AppSettings["WinServiceDelay"];
				if (lWSDelay == string.Empty || lWSDelay == null) throw new Exception("WinService Delay must be specified in configuration file.");
				try
				{
					// For example, "30" gives a 30-second pause between runs.
					mWinServiceDelay = Convert.ToInt32(lWSDelay);
				}
				catch (Exception) //FormatException
				{
					throw new Exception("WinService Delay must be integer number value.");
				}

				mDelay = new TimeSpan(0, 0, 0, mWinServiceDelay, 0);
		
				lLabel = "vytvoreni nove udalosti potrebne k ukonceni vlakna pri ukonceni sluzby a jeji nastaveni na nenastaveno";
				mShutDownEvent = new ManualResetEvent(false);

				lLabel = "vytvoreni vlakna, ktere bude zpracovavat exporty";
				ThreadStart td = new ThreadStart(this.ServiceMain);
				mThread = new Thread(td);
			
				lLabel = "spusteni vlakna";
				mThread.Start();
			
				lLabel = "zavolani metody zakladni tridy";
				base.OnStart(aArgs);
			}
			catch (Exception e)
			{
				if (mLogging)
				{
					mLog.Write("ERROR: faze " + lLabel + "\n" + e.ToString());
				}
				// Rethrowing makes the service fail to start.
				throw e;
			}
		}

		// Stop this service.
		protected override void OnStop()
		{
			// Signal the thread to stop.
			mShutDownEvent.Set();
			// Wait a bit for the service to stop
			mThread.Join(10000);

			if (mLogging)
			{
				mLog.Write("--- Stop of Sevice ---");
			}
			base.OnStop();
		}

		// This method is run in the ServiceThread.
		protected void ServiceMain()
		{
			bool ShutDown = false;
			// Pauses ten seconds once before the first wait begins.
			System.Threading.Thread.Sleep(10000);
			while (true)
			{
				ExportGenerator lExportGenerator = null;
				try
				{
					// Returns true only when the event is set, which ends the thread; after a
					// timeout it returns false and an export runs.
					ShutDown = mShutDownEvent.WaitOne(mDelay, true);
					if (ShutDown) return;
	
					// protoze se po kazde udalosti meni delka pauzy, je treba ji vzdy obnovovat s aktualni hodnotou
					mDelay = new TimeSpan(0, 0, 0, mWinServiceDelay, 0);
					// zpracovani exportu
					lExportGenerator = new ExportGenerator(mDb_ESSRCB, mDb_WF, mLogging, mDeleteTemps, mLog);
					lExportGenerator.Execute();
				}
				catch (Exception e)
				{
					// Every error is swallowed so the loop keeps polling, and only its message is
					// logged.
					if (mLogging)
					{
						mLog.Write(e.Message);
					}
				}
			} // while (true)
		}

		protected override void Dispose(bool disposing)
		{

			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.ServiceName = ConfigurationManager.AppSettings.Get("ServiceInstanceName");
		}
	}
}

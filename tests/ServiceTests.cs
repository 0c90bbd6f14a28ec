/*
 * Runs the service start and the installer each in a fresh AppDomain with a configuration file
 * written for that run, and reads the outcome back as a string. RunInDomain copies the test
 * binaries to a temp directory, points the new domain at it and config, calls the check there and
 * returns what it stored under result. StartService and Install store their success value or the
 * caught exception's message, so tests compare configuration errors by message.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Xunit;

namespace EldeRio.Tests
{
	/// <summary>Start sluzby a instalator, kazdy v samostatne domene s vlastnim EldeRio.exe.config.</summary>
	public class ServiceTests
	{
		/// <summary>
		/// The tests combine these entries so that one of them is missing.
		/// </summary>
		private const string cDb = "<add name=\"ESSRCB\" providerName=\"MySqlConnector\" connectionString=\"Server=127.0.0.1\" />";
		private const string cWf = "<add name=\"WF\" providerName=\"MySqlConnector\" connectionString=\"Server=127.0.0.1\" />";

		private static string RunInDomain(string aSettings, string aConnections, CrossAppDomainDelegate aCheck)
		{
			string lDir = Path.Combine(Path.GetTempPath(), "elderio_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lDir);
			foreach (string lFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.*"))
				if (lFile.EndsWith(".dll") || lFile.EndsWith(".exe"))
					File.Copy(lFile, Path.Combine(lDir, Path.GetFileName(lFile)));
			string lConfig = Path.Combine(lDir, "EldeRio.exe.config");
			File.WriteAllText(lConfig, "<configuration><appSettings>" + aSettings + "</appSettings><connectionStrings>" + aConnections + "</connectionStrings></configuration>");
			// The domain reads settings from ConfigurationFile, so it sees only what was written
			// for this call.
			AppDomain lDomain = AppDomain.CreateDomain("check", null, new AppDomainSetup { ApplicationBase = lDir, ConfigurationFile = lConfig });
			try
			{
				lDomain.DoCallBack(aCheck);
				return (string)lDomain.GetData("result");
			}
			finally
			{
				// Unloading comes first, since the domain may still hold the copied assemblies
				// open.
				AppDomain.Unload(lDomain);
				Directory.Delete(lDir, true);
			}
		}

		private static void StartService()
		{
			try
			{
				// OnStart is protected, so reflection reaches it, and failures arrive wrapped in
				// TargetInvocationException whose inner message is reported.
				typeof(global::EldeRio.EldeRio).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new global::EldeRio.EldeRio(), new object[] { new string[0] });
				AppDomain.CurrentDomain.SetData("result", "started");
			}
			catch (TargetInvocationException e)
			{
				AppDomain.CurrentDomain.SetData("result", e.InnerException.Message);
			}
		}

		private static void Install()
		{
			try
			{
				ProjectInstaller lInstaller = new ProjectInstaller();
				// The second installer in the list is cast to ServiceInstaller and its name
				// reported.
				AppDomain.CurrentDomain.SetData("result", ((ServiceInstaller)lInstaller.Installers[1]).ServiceName);
			}
			catch (IndexOutOfRangeException e)
			{
				AppDomain.CurrentDomain.SetData("result", e.Message);
			}
		}

		[Fact]
		public void OnStartRefusesIncompleteConfiguration()
		{
			Assert.Equal("Connection string ESSRCB must be specified in configuration file.",
				RunInDomain("<add key=\"WinServiceDelay\" value=\"5\" />", cWf, StartService));
			// With both connection strings present, a non-numeric WinServiceDelay is the remaining
			// error.
			Assert.Equal("WinService Delay must be integer number value.",
				RunInDomain("<add key=\"WinServiceDelay\" value=\"five\" />", cDb + cWf, StartService));
		}

		[Fact]
		public void InstallerNamesServiceFromConfiguration()
		{
			Assert.Equal("EldeRioTest", RunInDomain("<add key=\"ServiceInstanceName\" value=\"EldeRioTest\" />", "", Install));
			// Without ServiceInstanceName the caught exception's message becomes the result.
			Assert.Equal("Settings collection does not contain the requested key: ServiceInstanceName", RunInDomain("", "", Install));
		}
	}
}

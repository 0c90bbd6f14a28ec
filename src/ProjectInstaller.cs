/*
 * Registers the service at install time to run under LocalSystem. Its service name and display
 * name both come from the ServiceInstanceName key.
 */
using System.Configuration;
using System.Reflection;
using System.ServiceProcess;
using System.ComponentModel;
using System.Configuration.Install;

namespace EldeRio
{
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		private System.ServiceProcess.ServiceProcessInstaller EldeRioProcessInstaller;
		private System.ServiceProcess.ServiceInstaller EldeRioInstaller;

		/// <summary>
		/// Opens the config file belonging to this assembly, not the one for the process doing the
		/// install, and throws when the key is missing so the install fails.
		/// </summary>
		private string GetConfigurationValue(string key)
		{
			Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(ProjectInstaller));
			Configuration config = ConfigurationManager.OpenExeConfiguration(assembly.Location);
			if (config.AppSettings.Settings[key] != null)
			{
				return config.AppSettings.Settings[key].Value;
			}
			else
			{
				throw new System.IndexOutOfRangeException("Settings collection does not contain the requested key: " + key);
			}
		}

		private System.ComponentModel.IContainer components = null;

		public ProjectInstaller()
		{
			InitializeComponent();
		}


		private void EldeRioProcessInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{

		}

		private void EldeRioInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			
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
			this.EldeRioProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.EldeRioInstaller = new System.ServiceProcess.ServiceInstaller();
			// 
			// EldeRioProcessInstaller
			// 
			this.EldeRioProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.EldeRioProcessInstaller.Password = null;
			this.EldeRioProcessInstaller.Username = null;
			this.EldeRioProcessInstaller.AfterInstall += new InstallEventHandler(EldeRioProcessInstaller_AfterInstall);
			// 
			// EldeRioInstaller
			// 
			this.EldeRioInstaller.DisplayName = GetConfigurationValue("ServiceInstanceName");
			this.EldeRioInstaller.ServiceName = GetConfigurationValue("ServiceInstanceName");
			this.EldeRioInstaller.AfterInstall += new InstallEventHandler(EldeRioInstaller_AfterInstall);
			// 
			// ProjectInstaller
			// 
			this.Installers.AddRange(new System.Configuration.Install.Installer[] { this.EldeRioProcessInstaller, this.EldeRioInstaller});
		}
	}
}

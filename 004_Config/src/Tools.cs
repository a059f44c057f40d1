/*
 * Offers application and machine power actions, with the set of menu items depending on the
 * platform. OnLoaded builds the menu and puts a ToolsBase implementation, LinuxTools or
 * WindowsTools, into mTools. The click handler then dispatches on the item's text, so menu texts
 * and case labels must match exactly. On Unix, only Restart System appears besides the back item
 * unless the apt source file points at the unstable channel.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;

using MelmeZo;
using MelmeZo.Controls;
using MelmeZo.Forms;
using static MelmeZo.Menu;

#endregion

namespace Config
{
	public partial class Tools : Component
	{




		internal MelmeZo.Controls.Menu lstTools;


		/// <summary>
		/// PCSuspendHybrid and UpdateSystem do nothing unless a subclass overrides them, which only
		/// LinuxTools does.
		/// </summary>
		private abstract class ToolsBase
		{
			public abstract void PCShutDown();
			public abstract void PCRestart();
			public abstract void PCHibernate();
			public abstract void PCSuspend();
			public virtual void PCSuspendHybrid() { }
			public virtual void UpdateSystem() { }
		}

		private class LinuxTools : ToolsBase, IDisposable
		{
			private MelmeZo.Environment.Ubuntu mUbuntu = new MelmeZo.Environment.Ubuntu();

			public override void PCShutDown()
			{
				// Each Linux action runs its command through sudo and returns without waiting for
				// it to finish.
				Process.Start("sudo", "/sbin/shutdown -h now");
			}
			public override void PCRestart()
			{
				Process.Start("sudo", "/sbin/reboot");
			}
			public override void PCHibernate()
			{
				Process.Start("sudo", "/usr/sbin/pm-hibernate");
			}
			public override void PCSuspend()
			{
				Process.Start("sudo", "/usr/sbin/pm-suspend");
			}
			public override void PCSuspendHybrid() {
				Process.Start("sudo", "/usr/sbin/pm-suspend-hybrid");

			}
		
			/// <summary>
			/// After the update call returns, closes the main form with exit code 0, the same way
			/// as the Restart menu item.
			/// </summary>
			public override void UpdateSystem() {
				mUbuntu.UpdateSystem();
				System.Environment.ExitCode = 0;
				Runtime.Form.Close();
			}

			public void Dispose() {
				mUbuntu.Dispose();
			}
		}

		private class WindowsTools : ToolsBase
		{
			private void StartShutDown(string param)
			{
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.FileName = "cmd";
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				// For example PCShutDown passes -f -s -t 1, giving cmd /C shutdown -f -s -t 1:
				// applications are forced closed and the machine shuts down after one second.
				psi.Arguments = "/C shutdown " + param;

				Process.Start(psi);

			}
			public override void PCShutDown()
			{
				StartShutDown("-f -s -t 1");

			}
			public override void PCRestart()
			{
				StartShutDown("-f -r -t 1");
			}
			public override void PCHibernate()
			{
				// The two false arguments mean the request is not forced and wake events stay
				// enabled.
				System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Hibernate, false, false);
			}
			public override void PCSuspend()
			{

				System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, false, false);
			}
		}

		/// <summary>
		/// Null until OnLoaded runs; every power action in the click handler goes through it.
		/// </summary>
		private ToolsBase mTools;


		public Tools()
			: base()
		{
			InitializeComponent();

			lstTools.Click += new EventHandler(lstTools_Click);
		}



		/// <summary>
		/// True only when the apt source file exists and one of its lines contains
		/// "/melmezo/unstable". A missing file gives false. The file is read again on every
		/// access.
		/// </summary>
		private bool IsUnstable
		{
			get {

				string file = "/etc/apt/sources.list.d/melmezo.list";
				if (File.Exists(file))
				{
					string[] lines = File.ReadAllLines(file);
					foreach (string line in lines)
					if (line.Contains("/melmezo/unstable")) return true;
				}

				return false;
			}
		}

		public override void  OnLoaded(EventArgs e)
		{

			lstTools.Items.Add(new MenuItem(MENUITEM_TYP.BACK));


			if (System.Environment.OSVersion.Platform == PlatformID.Unix)
			{

				if (IsUnstable) {
					lstTools.Items.Add(new MenuItem("Cursor on/off"));
					lstTools.Items.Add(new MenuItem("Exit"));
					lstTools.Items.Add(new MenuItem("Restart"));
					lstTools.Items.Add(new MenuItem("Hibernate"));
					lstTools.Items.Add(new MenuItem("Shutdown PC"));
					lstTools.Items.Add(new MenuItem("Update System"));
					lstTools.Items.Add(new MenuItem("Crash"));
				}

				lstTools.Items.Add(new MenuItem("Restart System"));

				mTools = new LinuxTools();
			} else
			{
				lstTools.Items.Add(new MenuItem("Exit"));
				lstTools.Items.Add(new MenuItem("Restart"));
				// Hibernate, Suspend and Crash appear on Windows only in debug mode.
				if (Runtime.DebugMode)
				{
					lstTools.Items.Add(new MenuItem("Hibernate"));
					lstTools.Items.Add(new MenuItem("Suspend"));
					lstTools.Items.Add(new MenuItem("Crash"));
				}
				lstTools.Items.Add(new MenuItem("Shutdown PC"));
				lstTools.Items.Add(new MenuItem("Restart System"));
				lstTools.Items.Add(new MenuItem("Cursor on/off"));

				mTools = new WindowsTools();
			}


			lstTools.Refresh();
		}


		void lstTools_Click(object sender, EventArgs e)
		{
		
			if (lstTools.SelectedItem.IsBack)
			{
				Close();
			} else
				switch (lstTools.SelectedItem.Text)
				{
					case "Exit":
						// Exit and Restart both close the main form and differ only in the exit
						// code, 1 versus 0.
						System.Environment.ExitCode = 1;
						Runtime.Form.Close();
						break;
					case "Restart":
						System.Environment.ExitCode = 0;
						Runtime.Form.Close();
						break;
					case "Cursor on/off":
						Runtime.SwitchCursor();
						break;
					case "Shutdown PC":
						// Like Exit, sets exit code 1, here before the platform shutdown command
						// is started.
						System.Environment.ExitCode = 1;
						mTools.PCShutDown();
						break;
					case "Restart System":
						System.Environment.ExitCode = 1;
						mTools.PCRestart();
						break;
					case "Hibernate":
						mTools.PCHibernate();
						break;
					case "Suspend":
						mTools.PCSuspend();
						break;
					case "Suspend Hybrid":
						mTools.PCSuspendHybrid();
						break;
					case "Update System":
						mTools.UpdateSystem();
						break;
					case "Crash":
						int a = 0;
						// Dividing by the zero variable throws DivideByZeroException, which this
						// handler does not catch.
						int b = 1 / a;
						break;

				}



		}
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelmeZo
{
	/// <summary>
	/// The main window. Initialize boots the add-ins, the settings and the skin.
	/// </summary>
	public class frmMain : Form
	{
		public frmMain()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "MelmeZo";
		}

		public void Initialize()
		{
			ExceptionHandler.IsMelmeZoBooting = true;
			Language.Reload();
			Assemblies.Reload();
			Boot();
		}

		/// <summary>
		/// Loads the settings and the skin once the add-ins are registered, starts the AutoStart
		/// components and shows the window.
		/// </summary>
		internal void Boot()
		{
			// Messages are posted through the handle, so it must exist before anything posts.
			this.CreateHandle();
			// Runtime.Main has already merged the saved bounds with the command line's.
			System.Drawing.Rectangle bounds = this.Bounds;
			Runtime.Load();
			this.Bounds = bounds;
			Runtime.PastInitalize();
			ExceptionHandler.IsMelmeZoBooting = false;
			foreach (KeyValuePair<string, Type> t in Components.All)
				if (t.Value.GetInterface(typeof(Interfaces.AutoStart).FullName) != null)
					Components.GetComponent(t.Key);
			this.WindowState = FormWindowState.Normal;
			this.Opacity = 1;
			this.Show();
			// Mono shows a window that started minimized at the size it last had there, which
			// may be the one Runtime.Load set.
			this.Bounds = bounds;
			Environment.Log("Started " + this.Bounds);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Runtime.Save();
			base.OnFormClosed(e);
			Application.Exit();
		}
	}
}

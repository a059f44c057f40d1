/*
 * Lists the available languages and switches the interface language when one is picked. Each row
 * shows the text GetString returns for a language key and keeps that key in Key. A click stores
 * the key as CurrentName, saves the runtime settings and repaints the main form, while Back closes
 * the component.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using MelmeZo.Controls;
using static MelmeZo.Menu;
using MelmeZo.Forms;
using MenuItem = MelmeZo.Menu.MenuItem;

namespace Config
{
	public class Languages : MelmeZo.Forms.Component
	{
		private System.ComponentModel.IContainer components = null;
		internal MelmeZo.Controls.Menu lstLanguages;

		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.lstLanguages = new MelmeZo.Controls.Menu();
			this.lstLanguages = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(this.lstLanguages);
			this.SuspendLayout();
			// 
			// lstLanguages
			// 
			this.lstLanguages.Location = new System.Drawing.Point(0, 42);
			this.lstLanguages.Name = "lstLanguages";
			this.lstLanguages.Size = new System.Drawing.Size(584, 339);
			this.lstLanguages.TabIndex = 1;
			this.lstLanguages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstLanguages.Text = "Configuration - Languages";
			// 
			// Languages
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lstLanguages);
			this.Name = "Languages";
			this.Size = new System.Drawing.Size(584, 378);
			this.ResumeLayout(false);
		}
		#endregion

		public Languages() : base()
		{
			InitializeComponent();

			lstLanguages.Click += new EventHandler(lstLanguages_Click);

		}

		public override void OnLoaded(EventArgs e)
		{
			lstLanguages.Items.Add(new MenuItem(MENUITEM_TYP.BACK));
			foreach (string s in MelmeZo.Language.LanguageKeys)
			{
				MenuItem li = new MenuItem(MelmeZo.Language.GetString(s, s));
				li.Key = s;
				lstLanguages.Items.Add(li);
			}

			lstLanguages.Refresh();
		}

		private void lstLanguages_Click(object sender, EventArgs e)
		{

			if (lstLanguages.SelectedItem.IsBack)
				this.Close();
			else
			{
				MelmeZo.Language.CurrentName = lstLanguages.SelectedItem.Key;
				MelmeZo.Runtime.SaveRuntime();
				MelmeZo.Runtime.Form.Refresh();
			}

		}
	}
}

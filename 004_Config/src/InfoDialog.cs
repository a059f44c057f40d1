/*
 * Shows a package's name, description and author in three docked labels above an Ok button; Load
 * fills them from an install file, and both author setters rebuild the author label from the two
 * stored fields, so their order does not matter.
 */
using System;
using System.Windows.Forms;
using MelmeZo.Forms;

namespace Config
{
	/// <summary>
	/// Shows a package's name, description and author, painted by the skin like the other
	/// dialogs. A click, or Ok, closes it.
	/// </summary>
	public class InfoDialog : Dialog
	{
		private System.ComponentModel.IContainer components = null;
		internal MelmeZo.Controls.Label lblName;
		internal MelmeZo.Controls.Label lblDescription;
		internal MelmeZo.Controls.Label lblAuthor;
		internal MelmeZo.Controls.Button btnOk;
		private string mtAuthor = "";
		private string mtAuthorUrl = "";

		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each new control is replaced by what MelmeZo.Runtime.UpdateControl returns for it, so
		/// the settings below go to that returned control.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblName = new MelmeZo.Controls.Label();
			this.lblName = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.lblName);
			this.lblDescription = new MelmeZo.Controls.Label();
			this.lblDescription = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.lblDescription);
			this.lblAuthor = new MelmeZo.Controls.Label();
			this.lblAuthor = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.lblAuthor);
			this.btnOk = new MelmeZo.Controls.Button();
			this.btnOk = (MelmeZo.Controls.Button)MelmeZo.Runtime.UpdateControl(this.btnOk);
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(569, 40);
			this.lblName.TabStop = false;
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblDescription
			// 
			this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblDescription.LineHeight = 40;
			this.lblDescription.Multiline = true;
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.TabStop = false;
			this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblAuthor
			// 
			this.lblAuthor.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblAuthor.LineHeight = 30;
			this.lblAuthor.Multiline = true;
			this.lblAuthor.Name = "lblAuthor";
			this.lblAuthor.Size = new System.Drawing.Size(569, 70);
			this.lblAuthor.TabStop = false;
			this.lblAuthor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOk
			// 
			this.btnOk.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(569, 50);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "Ok";
			// 
			// InfoDialog
			// 
			this.ClientSize = new System.Drawing.Size(575, 372);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblAuthor);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.lblName);
			this.Name = "InfoDialog";
			this.Text = "Info";
			this.ResumeLayout(false);
		}

		public InfoDialog()
		{
			InitializeComponent();
			this.StartPosition = FormStartPosition.Manual;
			this.btnOk.Click += new EventHandler(btnOk_Click);
		}

		public string PackageName
		{
			get { return lblName.Text; }
			set { lblName.Text = value; }
		}

		public string Description
		{
			get { return lblDescription.Text; }
			set { lblDescription.Text = value; }
		}

		public string Author
		{
			get { return mtAuthor; }
			set { mtAuthor = value; ShowAuthor(); }
		}

		public string AuthorUrl
		{
			get { return mtAuthorUrl; }
			set { mtAuthorUrl = value; ShowAuthor(); }
		}

		private void ShowAuthor()
		{
			// The URL gets its own line only when non-empty: no URL gives just the translated
			// prefix and the name.
			lblAuthor.Text = MelmeZo.Language.GetString("Author: ") + mtAuthor + (mtAuthorUrl.Length > 0 ? "\n" + mtAuthorUrl : "");
		}

		/// <summary>
		/// Takes the information of an install file. False when it names no package.
		/// </summary>
		public new bool Load(MelmeZo.Runtime.InstallFile ifl)
		{
			// Null or a nameless file leaves every label unchanged.
			if (ifl == null || ifl.Name == "") return false;
			PackageName = ifl.Name;
			Description = ifl.Description;
			Author = ifl.Author;
			AuthorUrl = ifl.AuthorUrl;
			return true;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}

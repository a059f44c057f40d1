namespace Config
{
	partial class Tools
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			// disposing is true only on an explicit Dispose call. InitializeComponent never
			// assigns components, so this branch is skipped and only the base class cleans up.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstTools = new MelmeZo.Controls.Menu();

			lstTools = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(lstTools);

			this.SuspendLayout();

			// 
			// lstTools
			// 
			this.lstTools.Location = new System.Drawing.Point(0, 42);
			this.lstTools.Name = "lstTools";
			this.lstTools.Size = new System.Drawing.Size(584, 339);
			this.lstTools.TabIndex = 0;
			this.lstTools.Text = "Configuration - Tools";
			this.lstTools.Dock = System.Windows.Forms.DockStyle.Fill;

			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lstTools);
			this.Name = "Tools";
			this.Size = new System.Drawing.Size(584, 378);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

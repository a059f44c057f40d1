namespace Config {
	partial class Wlan {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing) {
			// disposing is true only on an explicit Dispose call. InitializeComponent never
			// assigns components, so this branch is skipped and only the base class cleans up.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lstWlan = new MelmeZo.Controls.Menu();
			// 
			// lstWlan
			// 

			lstWlan = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(lstWlan);

			this.SuspendLayout();

			this.lstWlan.Location = new System.Drawing.Point(0, 42);
			this.lstWlan.Name = "lstWlan";
			this.lstWlan.Size = new System.Drawing.Size(584, 339);
			this.lstWlan.TabIndex = 1;
			this.lstWlan.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstWlan.Text = "Configuration - Wlan";
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lstWlan);
			this.Name = "Wlan";
			this.Size = new System.Drawing.Size(584, 378);
			this.ResumeLayout(false);

		}

		#endregion
	}
}

using System.ComponentModel;
using System.Drawing;

using MelmeZo;
using MelmeZo.Controls;

namespace PrireVia
{
    partial class MainMenu
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private MelmeZo.Controls.Menu lstMenu;

        private void InitializeComponent()
        {
            this.lstMenu = new MelmeZo.Controls.Menu();
            this.lstMenu = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(this.lstMenu);
            this.SuspendLayout();
            // 
            // lstMenu
            // 
            this.lstMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstMenu.Location = new System.Drawing.Point(0, 0);
            this.lstMenu.Name = "lstMenu";
            this.lstMenu.Size = new System.Drawing.Size(607, 400);
            this.lstMenu.TabIndex = 0;
            // 
            // MainMenu
            // 
            this.Controls.Add(this.lstMenu);
            this.Name = "MainMenu";
            this.Size = new System.Drawing.Size(607, 400);
            this.ResumeLayout(false);

        }
    }
}

namespace Clock {
    partial class Clock {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lstMain = new MelmeZo.Controls.Menu();
            this.lstMain = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(this.lstMain);
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lstMain
            // 
            this.lstMain.BackColor = System.Drawing.Color.Transparent;
            this.lstMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstMain.Location = new System.Drawing.Point(0, 0);
            this.lstMain.Name = "lstMain";
            this.lstMain.SelectedIndex = 0;
            this.lstMain.SelectedItem = null;
            this.lstMain.Size = new System.Drawing.Size(150, 150);
            this.lstMain.TabIndex = 0;
            this.lstMain.Click += new System.EventHandler(this.lstMain_Click);
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 250;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // Clock
            // 
            this.Controls.Add(this.lstMain);
            this.Name = "Clock";
            this.ResumeLayout(false);
        }

        private MelmeZo.Controls.Menu lstMain;
        private System.Windows.Forms.Timer timerRefresh;
    }
}

namespace MelmeZo
{
    using System.ComponentModel;
    using System;
    using System.Windows.Forms;

    public partial class ExceptionHandler
    {

        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private IContainer components;

        internal Timer tmrRestart;

        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tmrRestart = new Timer(components);
            this.SuspendLayout();
            this.tmrRestart.Tick += new EventHandler(tmrRestart_Tick);
            this.BackColor = System.Drawing.Color.White;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ClientSize = new System.Drawing.Size(488, 93);
            this.Name = "ExceptionHandlerDialog";
            this.Text = "Error";
            this.ResumeLayout(false);

        }
    }
}

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MelmeZo.Controls;
using MSG = MelmeZo.Message.MSG;
using MSG_CODE = MelmeZo.Message.MSG_CODE;
using MelmeZo.Config;
namespace IBusTester
{
  partial class IBusTester
  {
    /// <summary> 
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Vom Komponenten-Designer generierter Code

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
            this.lstLog = new MelmeZo.Controls.ListBox();
            this.lstLog = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl( this.lstLog );
            this.lstConfig = new MelmeZo.Controls.ListBox();
            this.lstConfig = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl( this.lstConfig );
            this.pnlMain = new MelmeZo.Controls.Panel();
            this.panel1 = new MelmeZo.Controls.Panel();
            this.label1 = new MelmeZo.Controls.Label();
            this.label1 = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl( this.label1 );
            this.picCTS = new MelmeZo.Controls.Panel();
            this.lblCTS = new MelmeZo.Controls.Label();
            this.lblCTS = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl( this.lblCTS );
            this.lblRTS = new MelmeZo.Controls.Label();
            this.lblRTS = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl( this.lblRTS );
            this.picRTS = new MelmeZo.Controls.Panel();
            this.lbDTR = new MelmeZo.Controls.Label();
            this.lbDTR = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl( this.lbDTR );
            this.picDTR = new MelmeZo.Controls.Panel();
            this.lstSequence = new MelmeZo.Controls.ListBox();
            this.lstSequence = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl( this.lstSequence );
            ( (System.ComponentModel.ISupportInitialize)( this.pnlMain ) ).BeginInit();
            this.pnlMain.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.panel1 ) ).BeginInit();
            this.panel1.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.picCTS ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.picRTS ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.picDTR ) ).BeginInit();
            this.SuspendLayout();
            // 
            // lstLog
            // 
            this.lstLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMain.SetFaktor( this.lstLog, 1D );
            this.lstLog.Location = new System.Drawing.Point( 0, 211 );
            this.lstLog.Name = "lstLog";
            this.lstLog.Rows = 7;
            this.lstLog.SelectedIndex = -1;
            this.lstLog.SelectedItem = null;
            this.lstLog.Size = new System.Drawing.Size( 800, 392 );
            this.lstLog.TabIndex = 2;
            // 
            // lstConfig
            // 
            this.lstConfig.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMain.SetFaktor( this.lstConfig, 0.5D );
            this.lstConfig.Location = new System.Drawing.Point( 0, 0 );
            this.lstConfig.Name = "lstConfig";
            this.lstConfig.Rows = 3;
            this.lstConfig.SelectedIndex = -1;
            this.lstConfig.SelectedItem = null;
            this.lstConfig.Size = new System.Drawing.Size( 575, 196 );
            this.lstConfig.TabIndex = 0;
            this.lstConfig.Click += new System.EventHandler( this.lstConfig_Click );
            // 
            // pnlMain
            // 
            this.pnlMain.Background = null;
            this.pnlMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlMain.Controls.Add( this.panel1 );
            this.pnlMain.Controls.Add( this.lstConfig );
            this.pnlMain.Controls.Add( this.lstLog );
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point( 0, 0 );
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size( 800, 600 );
            this.pnlMain.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Background = null;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Controls.Add( this.label1 );
            this.panel1.Controls.Add( this.picCTS );
            this.panel1.Controls.Add( this.lblCTS );
            this.panel1.Controls.Add( this.lblRTS );
            this.panel1.Controls.Add( this.picRTS );
            this.panel1.Controls.Add( this.lbDTR );
            this.panel1.Controls.Add( this.picDTR );
            this.pnlMain.SetDocking( this.panel1, MelmeZo.Controls.Panel.DOCK.PrevControl );
            this.pnlMain.SetFaktor( this.panel1, 0.5D );
            this.panel1.Location = new System.Drawing.Point( 590, 0 );
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size( 210, 196 );
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.panel1.SetFaktor( this.label1, 1D );
            this.label1.Location = new System.Drawing.Point( 0, 147 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 210, 47 );
            this.label1.TabIndex = 6;
            this.label1.TabStop = false;
            this.label1.Ticker = 0;
            // 
            // picCTS
            // 
            this.picCTS.Background = global::IBusTester.Properties.Resources.delete2;
            this.picCTS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.SetDocking( this.picCTS, MelmeZo.Controls.Panel.DOCK.NextControl );
            this.panel1.SetFaktor( this.picCTS, 1D );
            this.picCTS.Location = new System.Drawing.Point( 0, 98 );
            this.picCTS.Name = "picCTS";
            this.picCTS.Size = new System.Drawing.Size( 47, 47 );
            this.picCTS.TabIndex = 4;
            // 
            // lblCTS
            // 
            this.panel1.SetFaktor( this.lblCTS, 1D );
            this.lblCTS.Location = new System.Drawing.Point( 49, 98 );
            this.lblCTS.Name = "lblCTS";
            this.lblCTS.Size = new System.Drawing.Size( 161, 47 );
            this.lblCTS.TabIndex = 5;
            this.lblCTS.TabStop = false;
            this.lblCTS.Text = "CTS";
            this.lblCTS.Ticker = 0;
            // 
            // lblRTS
            // 
            this.panel1.SetFaktor( this.lblRTS, 1D );
            this.lblRTS.Location = new System.Drawing.Point( 49, 49 );
            this.lblRTS.Name = "lblRTS";
            this.lblRTS.Size = new System.Drawing.Size( 161, 47 );
            this.lblRTS.TabIndex = 3;
            this.lblRTS.TabStop = false;
            this.lblRTS.Text = "RTS";
            this.lblRTS.Ticker = 0;
            // 
            // picRTS
            // 
            this.picRTS.Background = global::IBusTester.Properties.Resources.delete2;
            this.picRTS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.SetDocking( this.picRTS, MelmeZo.Controls.Panel.DOCK.NextControl );
            this.panel1.SetFaktor( this.picRTS, 1D );
            this.picRTS.Location = new System.Drawing.Point( 0, 49 );
            this.picRTS.Name = "picRTS";
            this.picRTS.Size = new System.Drawing.Size( 47, 47 );
            this.picRTS.TabIndex = 2;
            // 
            // lbDTR
            // 
            this.panel1.SetFaktor( this.lbDTR, 1D );
            this.lbDTR.Location = new System.Drawing.Point( 49, 0 );
            this.lbDTR.Name = "lbDTR";
            this.lbDTR.Size = new System.Drawing.Size( 161, 47 );
            this.lbDTR.TabIndex = 1;
            this.lbDTR.TabStop = false;
            this.lbDTR.Text = "DTR";
            this.lbDTR.Ticker = 0;
            // 
            // picDTR
            // 
            this.picDTR.Background = global::IBusTester.Properties.Resources.delete2;
            this.picDTR.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.SetDocking( this.picDTR, MelmeZo.Controls.Panel.DOCK.NextControl );
            this.panel1.SetFaktor( this.picDTR, 1D );
            this.picDTR.Location = new System.Drawing.Point( 0, 0 );
            this.picDTR.Name = "picDTR";
            this.picDTR.Size = new System.Drawing.Size( 47, 47 );
            this.picDTR.TabIndex = 0;
            // 
            // lstSequence
            // 
            this.lstSequence.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstSequence.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstSequence.Location = new System.Drawing.Point( 0, 0 );
            this.lstSequence.Name = "lstSequence";
            this.lstSequence.Rows = 10;
            this.lstSequence.SelectedIndex = -1;
            this.lstSequence.SelectedItem = null;
            this.lstSequence.Size = new System.Drawing.Size( 800, 600 );
            this.lstSequence.TabIndex = 7;
            this.lstSequence.Visible = false;
            // 
            // IBusTester
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Config.AddRange( new MelmeZo.Config.ConfigElementBase[] {
            new MelmeZo.Config.StringListConfigElement() { Key="RECEIVER", Name="Receiver", SearchPattern="*.*" },
            new MelmeZo.Config.StringListConfigElement() { Key="SENDER", Name="Sender", SearchPattern="*.*" },
            new MelmeZo.Config.ComboBoxConfigElement() { Key="LIST_COUNT", Name = "Count of Listitems", List=new string[] { "4", "5", "6", "7", "8" }, Value="6", Editable = true }
            } );
            this.Controls.Add( this.pnlMain );
            this.Controls.Add( this.lstSequence );
            this.Name = "IBusTester";
            this.Size = new System.Drawing.Size( 800, 600 );
            this.TrayIcon = global::IBusTester.Properties.Resources.pfd_01;
            ( (System.ComponentModel.ISupportInitialize)( this.pnlMain ) ).EndInit();
            this.pnlMain.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.panel1 ) ).EndInit();
            this.panel1.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.picCTS ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.picRTS ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.picDTR ) ).EndInit();
            this.ResumeLayout( false );

    }

    #endregion

    private MelmeZo.Controls.ListBox lstLog;
    private MelmeZo.Controls.ListBox lstConfig;
    private MelmeZo.Controls.Panel pnlMain;
    private MelmeZo.Controls.Panel panel1;
    private MelmeZo.Controls.Label lblCTS;
    private MelmeZo.Controls.Panel picCTS;
    private MelmeZo.Controls.Label lblRTS;
    private MelmeZo.Controls.Panel picRTS;
    private MelmeZo.Controls.Label lbDTR;
    private MelmeZo.Controls.Panel picDTR;
    private MelmeZo.Controls.ListBox lstSequence;
    private MelmeZo.Controls.Label label1;
  }
}

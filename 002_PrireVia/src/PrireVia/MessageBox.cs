/*
 * A modal message box with a message label and up to two buttons, each button carrying its
 * DialogResult in its Tag. ShowDialog builds a new box, translates the title and message, picks
 * the button texts and results, sizes the box from the main form and shows it. Both buttons share
 * one click handler that returns the stored result and closes the box.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


namespace PrireVia
{
    
    public class MessageBox : MelmeZo.Forms.MessageBox
    {
        // Fields
       
        internal MelmeZo.Controls.Label lblMessage;
        internal MelmeZo.Controls.Button btnRight;
        internal MelmeZo.Controls.Button btnLeft;
        private IContainer components = null;

        // Methods
        public MessageBox()
        {
            this.InitializeComponent();
            // Both buttons share one handler; the result comes from the Tag of whichever button
            // was clicked.
            this.btnLeft.Click += new EventHandler(this.btn_Click);
            this.btnRight.Click += new EventHandler(this.btn_Click);
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.lblMessage = new MelmeZo.Controls.Label();
            this.lblMessage = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.lblMessage);
            this.btnRight = new MelmeZo.Controls.Button();
            this.btnRight = (MelmeZo.Controls.Button)MelmeZo.Runtime.UpdateControl(this.btnRight);
            this.btnLeft = new MelmeZo.Controls.Button();
            this.btnLeft = (MelmeZo.Controls.Button)MelmeZo.Runtime.UpdateControl(this.btnLeft);
            base.SuspendLayout();

            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.lblMessage.Location = new Point(2, 2);
            this.lblMessage.Multiline = true;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(0x185, 220);
            this.lblMessage.TabIndex = 5;
            this.lblMessage.TabStop = false;
            this.lblMessage.Text = "Message";
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            this.lblMessage.Ticker = 0;
            
            // 
            // btnRight
            // 
            this.btnRight.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnRight.BackColor = Color.Transparent;
            this.btnRight.Font = new Font("Arial", 35F, FontStyle.Bold);
            this.btnRight.Location = new Point(0xC6, 0xE1);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new Size(0xC3, 50);
            this.btnRight.TabIndex = 4;
            this.btnRight.Text = "Button2";
            // 
            // btnLeft
            // 
            this.btnLeft.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.btnLeft.BackColor = Color.Transparent;
            this.btnLeft.Font = new Font("Arial", 35F, FontStyle.Bold);
            this.btnLeft.Location = new Point(1, 0xE1);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new Size(0xC2, 50);
            this.btnLeft.TabIndex = 3;
            this.btnLeft.Text = "Button1";
            
            // 
            // MessageBox
            // 
            base.AutoScaleMode = AutoScaleMode.None;
            base.ClientSize = new Size(0x18A, 0x114);
            base.Controls.Add(this.lblMessage);
            base.Controls.Add(this.btnRight);
            base.Controls.Add(this.btnLeft);
            base.Name = "MessageBox";
            this.Text = "Message";
            base.ResumeLayout(false);
        }


        public override DialogResult ShowDialog(string Text, MessageBoxButtons DialogButtons)
        {
            // The box is built fresh for each call rather than using this instance.
            MessageBox box = new MessageBox();
            box.Text = MelmeZo.Language.GetString(box.Text);
            box.lblMessage.Text = MelmeZo.Language.GetString(Text);
            switch (DialogButtons)
            {
                case MessageBoxButtons.OKCancel:
                    box.btnLeft.Text = "Ok";
                    box.btnLeft.Tag = DialogResult.OK;
                    box.btnRight.Text = "Cancel";
                    box.btnRight.Tag = DialogResult.Cancel;
                    break;

                case MessageBoxButtons.YesNo:
                    box.btnLeft.Text = "Yes";
                    box.btnLeft.Tag = DialogResult.Yes;
                    box.btnRight.Text = "No";
                    box.btnRight.Tag = DialogResult.No;
                    break;

                // Any other button set gets a single OK button, with the right button hidden.
                default:
                    box.btnLeft.Text = "Ok";
                    box.btnLeft.Tag = DialogResult.OK;
                    box.btnRight.Visible = false;
                    break;
            }
            Rectangle parentRect = MelmeZo.Runtime.Form.Bounds;
            // Shrinks the main form's bounds by 100 pixels on every side: an 800 by 600 form at
            // 0,0 gives a 600 by 400 box at 100,100.
            parentRect.Inflate(-100, -100);
            parentRect.Location.Offset(50, 50);
            box.Bounds = parentRect;
            box.StartPosition = FormStartPosition.CenterParent;
            return box.ShowDialog();
        }

        private void btn_Click(object sender, EventArgs e)
        {
            // The Tag must hold a DialogResult; ShowDialog sets one on every button it leaves
            // visible.
            base.DialogResult = (DialogResult) ((MelmeZo.Controls.Button) sender).Tag;
            base.Close();
        }
    }
}

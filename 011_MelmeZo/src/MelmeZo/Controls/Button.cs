/*
 * A transparent, double-buffered control that draws its text and raises its own Click event, which
 * hides the inherited one. Click fires on a mouse click with any button but the right, when Return
 * is released, and when a USER_CLICK message reaches OnMessage; a right click posts
 * USER_RIGHT_CLICK instead. All these paths raise Click with null event args, so handlers must not
 * read e.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.ComponentModel;
using System.Diagnostics;
using MelmeZo.Interfaces;
using MelmeZo;

namespace MelmeZo.Controls
{
    [DefaultEvent("Click")]
    public class Button : UserControl, MelmeZo.Interfaces.Control
    {
        /// <summary>
        /// Handlers added through a base-class reference attach to the inherited event, which
        /// OnClick below never raises because it does not call base.OnClick.
        /// </summary>
        public new event EventHandler Click;
        private System.ComponentModel.IContainer components = null;

        public Button()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text 
        { 
            get{return base.Text;} 
            set 
            {
                base.Text = value;
            } 
        }

        protected override void OnClick(System.EventArgs e)
        {
            // A mouse click raises Click in OnMouseClick, which leaves out the right button.
            if(Click != null && !(e is MouseEventArgs))
                Click(this, e);
        }

        /// <summary>
        /// Returns true only for USER_CLICK, which marks the message as handled; every other
        /// message is left to the caller.
        /// </summary>
        public bool OnMessage(Message.MSG msg)
        {
            switch (msg.Msg)
            {
                case Message.MESSAGES.USER_CLICK:
                    if (Click != null)
                        Click(this, null);
                    return true;
            }
            return false;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The right button is sent to a posted message, so it never raises Click; the base
            // call still fires MouseClick subscribers.
            if (e.Button == MouseButtons.Right)
                Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK);
            else if (Click != null)
                Click(this, null);
            base.OnMouseClick(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && Click != null)
                Click(this, null);
            base.OnKeyUp(e);
        } 

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawString(Text, this.Font, new SolidBrush(Color.Black),ClientRectangle);
        }

        [DebuggerNonUserCode]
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

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.Transparent;
            this.DoubleBuffered = true;
            this.ResumeLayout(false);
        }
    }
}

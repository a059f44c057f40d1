/*
 * A borderless modal form base class that hands its styling and painting to the current skin and
 * records shown dialogs on a static stack. Loading pushes a dialog and closing pops it only when
 * it is on top. CurrentDialog first discards disposed entries from the top, then returns the
 * topmost live dialog or null. The Show overloads and ShowDialog set the skin's dialog background
 * colour before showing modally, owned by Runtime.Form unless another owner is passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace MelmeZo.Forms
{
    [Browsable(false)]
    public class Dialog : Form
    {
        private IContainer components = null;

        public enum DialogButtons
        {
            YesNo,
            OKCancel,
            Ok,
            None
        }

        public Dialog()
        {
            InitializeComponent();
            
            // Runs after InitializeComponent so that the designer values set there cannot
            // overwrite whatever the skin changes.
            Skin.Current.UpdateDialog(this);
            Cursor = Runtime.UsedCursor;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Child components are released only on an explicit dispose, and the finally block
                // still disposes the form if releasing them throws.
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Dialog
            // 
            this.ClientSize = new System.Drawing.Size(394, 276);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Dialog";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Dialog";
            this.ResumeLayout(false);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The skin draws first, so handlers of the Paint event raised by the base call draw on
            // top of the skin's output.
            Skin.Current.OnPaintDialog(this, e);
            base.OnPaint(e);
        }

        /// <summary>
        /// Only forwards to the base property, so reading or writing through a Form reference gives
        /// the same value.
        /// </summary>
        new public DialogResult DialogResult
        {
            get
            {
                return base.DialogResult;
            }
            set
            {
                base.DialogResult = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Pushed on load rather than in the constructor, so a dialog that is created but never
            // shown never becomes CurrentDialog.
            mDialogs.Push(this);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // A dialog that closes while not on top stays on the stack, and CurrentDialog drops it
            // only once it is disposed or disposing.
            if (mDialogs.Count > 0 && mDialogs.Peek() == this)
                mDialogs.Pop();
        }

        private static Stack<Dialog> mDialogs = new Stack<Dialog>();

        internal static Dialog CurrentDialog
        {
            get
            {
                // Example: if the top entry A is disposed and B below it is live, A is popped and
                // B is returned. An empty stack gives null.
                while (mDialogs.Count > 0)
                {
                    if (mDialogs.Peek().IsDisposed || mDialogs.Peek().Disposing)
                        mDialogs.Pop();
                    else
                        return mDialogs.Peek();
                }
                return null;
            }
        }

        public static DialogResult Show()
        {
            Dialog dlg = new Dialog();
            dlg.BackColor = Skin.Current.Color[Skin.ColorTyp.DialogBackground];
            
            return dlg.ShowDialog(Runtime.Form);
        }

        public static DialogResult Show(ref Dialog dlg)
        {
            return Show(Runtime.Form, ref dlg);
        }

        /// <summary>
        /// This method hides Form.ShowDialog(), so a call made through a Form reference skips both
        /// the colour and the Runtime.Form owner.
        /// </summary>
        new public DialogResult ShowDialog()
        {
            this.BackColor = Skin.Current.Color[Skin.ColorTyp.DialogBackground];
            return   base.ShowDialog(Runtime.Form);
        }

        public static DialogResult Show(IWin32Window owner,ref Dialog dlg)
        {
            // The dialog is dereferenced here, so a null dlg throws.
            dlg.BackColor = Skin.Current.Color[Skin.ColorTyp.DialogBackground];

            return dlg.ShowDialog(owner);
        }

        /// <summary>
        /// Returns true only for a click or a right click, which close the dialog. Left and right
        /// move focus to any control, not just tab stops, and wrap at either end, then return false.
        /// </summary>
        public virtual bool OnMessage(Message.MSG msg)
        {
            switch (msg.Msg)
            {
                case Message.MESSAGES.USER_CLICK:
                case Message.MESSAGES.USER_RIGHT_CLICK:
                    Close();
                    return true;
                case Message.MESSAGES.USER_LEFT:
                    // With nested true, controls inside containers are included, and with wrap
                    // true, focus jumps from the first control to the last.
                    SelectNextControl(ActiveControl, false, false, true, true);
                    break;
                case Message.MESSAGES.USER_RIGHT:
                    SelectNextControl(ActiveControl, true, false, true, true);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Creates the skin's dialog of the given kind, or the fallback type when the skin has none.
        /// </summary>
        internal static Dialog Create(FormType type, Type fallback)
        {
            Type t = Skin.Current.GetFormType(type);
            // If the skin has no type and fallback is null, CreateInstance throws, and the cast
            // throws for any type that is not a Dialog.
            return (Dialog)Activator.CreateInstance(t != null ? t : fallback);
        }

        /// <summary>
        /// True once a Return's key-down came to this dialog, so the key-up of the Return that
        /// opened it can be told apart from one pressed here.
        /// </summary>
        protected bool mfReturnDown = false;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The flag is only set here and is never cleared within this class.
            if (e.KeyCode == Keys.Return)
                mfReturnDown = true;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // A right click posts USER_RIGHT_CLICK instead of closing the dialog directly, and
            // OnMessage closes it when that message arrives.
            if (e.Button == System.Windows.Forms.MouseButtons.Right) Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK);
            base.OnMouseClick(e);
        }
    }
}

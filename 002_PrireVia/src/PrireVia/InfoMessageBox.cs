/*
 * A modal box that lists lines of text while a caller-supplied handler runs. ShowDialog stores the
 * handler, sizes the box to the main form minus 20 px and shows it. OnLoad then calls the handler,
 * which can add lines through AddLine and finish with Close for OK. SELECT_BUTTON closes with
 * Cancel instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MelmeZo;
using MelmeZo.Controls;
using static MelmeZo.Message;

namespace PrireVia
{
    public partial class InfoMessageBox : MelmeZo.Forms.InfoMessageBox
    {
        public InfoMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// It must be set before base.ShowDialog, because OnLoad fires during that call.
        /// </summary>
        EventHandler LoadedFunc = null;
        public override DialogResult ShowDialog(EventHandler LoadedFunc)
        {
            this.LoadedFunc = LoadedFunc;

            this.lstContext.Font = Skin.Current.Font[MelmeZo.Skin.FontStyle.Normal];
            this.lstContext.Rows = 12;

            this.Size = new Size(Runtime.Form.Width - 20, Runtime.Form.Height - 20);
            this.StartPosition = FormStartPosition.CenterParent;

            return base.ShowDialog();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (LoadedFunc != null) LoadedFunc(this, new EventArgs());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (Pen pen = new Pen(Skin.Current.ForeColor, 4))
                e.Graphics.DrawRectangle(pen,
                    2, 2,
                    this.Width - 4, this.Height - 4);
        }

        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            if (msg.Msg == MESSAGES.SELECT_BUTTON)
            {
                this.DialogResult = DialogResult.Cancel;
                base.Close();
            }
            return base.OnMessage(msg);
        }

        /// <summary>
        /// Selects the newest line and repaints at once, so it appears while the handler is still
        /// running inside OnLoad.
        /// </summary>
        public override void AddLine(string text)
        {
            this.lstContext.Items.Add(text);
            this.lstContext.SelectedIndex = this.lstContext.Items.Count - 1;
            this.lstContext.Refresh();
        }

        /// <summary>
        /// Sets OK before closing. The SELECT_BUTTON path calls base.Close directly, so Cancel
        /// stays.
        /// </summary>
        public void Close()
        {
            this.DialogResult = DialogResult.OK;
            base.Close();
        }
    }
}

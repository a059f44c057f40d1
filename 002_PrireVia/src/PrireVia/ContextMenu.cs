/*
 * Shows a list of choices in a modal popup sized to its contents and returns the picked one.
 * ShowDialog builds a fresh ContextMenu, fills and sizes it within the main form, and preselects
 * the current item. A click on the list closes the popup with OK. The SELECT_BUTTON message closes
 * it with Cancel, and then the caller's original item comes back. String choices are wrapped in
 * ListItem, so the list shows translated text while the caller receives the untranslated key.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using MelmeZo;
using MelmeZo.Controls;
using static MelmeZo.Message;

namespace PrireVia
{
    public partial class ContextMenu : MelmeZo.Forms.ContextMenu
    {
        public ContextMenu()
        {
            InitializeComponent();

            lstContext.Click += new EventHandler(lstContext_Click);
        }

        public override object ShowDialog(IWin32Window owner, object[] Values, object SelectedItem)
        {
            // SelectedItem is later replaced by its ListItem wrapper, so the original value is
            // kept here for the Cancel return.
            object retValue = SelectedItem;

            ContextMenu frm = new ContextMenu();

            int maxWidth = 10;
            int maxHeight = 0;

            // The list shows at most 8 rows, and fewer when there are fewer values.
            if (Values.Length > 8)
            {
                frm.lstContext.Rows = 8;
            }
            else
            {
                frm.lstContext.Rows = Values.Length;
            }
            frm.lstContext.Font = Skin.Current.Font[Skin.FontStyle.SmallBold];

            foreach (object obj in Values)
            {
                if (obj is string)
                {
                    ListItem item = new ListItem(obj.ToString());
                    frm.lstContext.Items.Add(item);

                    // Points SelectedItem at the wrapper actually in the list, so Select below can
                    // find it. After the first match it is no longer a string, so later duplicates
                    // are not chosen.
                    if (SelectedItem is string && obj.ToString() == SelectedItem as string)
                        SelectedItem = item;
                }
                else
                {
                    frm.lstContext.Items.Add(obj);
                }

                // Measures the translated text the list will display. Width gets a 20-px margin.
                Size newSize = TextRenderer.MeasureText(Language.GetString(obj.ToString()), frm.lstContext.Font);
                if (newSize.Width + 20 > maxWidth)
                {
                    maxWidth = newSize.Width + 20;
                }
                if (newSize.Height > maxHeight)
                {
                    maxHeight = newSize.Height;
                }
            }

            // Each row is the tallest text plus 10. For example, text height 20 with 5 rows gives
            // 30*5+8 = 158. The result is limited by the main form's height.
            int formHeight = (maxHeight + 10) * (frm.lstContext.Rows) + 8;
            if (formHeight > Runtime.Form.Height)
                formHeight = Runtime.Form.Height - 10;

            maxWidth += 38; // Scrollbar

            if (maxWidth > Runtime.Form.Width)
                maxWidth = Runtime.Form.Width - 10;
            frm.Size = new Size(maxWidth, formHeight);
            frm.StartPosition = FormStartPosition.CenterParent;

            if (SelectedItem != null)
            {
                frm.lstContext.Select(SelectedItem);
            }

            // On OK a wrapped string is returned as its untranslated Key; any other item is
            // returned as is.
            if (frm.ShowDialog() == DialogResult.Cancel)
                return retValue;
            if (frm.lstContext.SelectedItem is ListItem)
                return ((ListItem)frm.lstContext.SelectedItem).Key;
            return frm.lstContext.SelectedItem;
        }

        void lstContext_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draws a 4-px frame in the skin's Normal color over the base painting.
            using (Pen pen = new Pen(Skin.Current.Color[Skin.ColorTyp.Normal], 4))
                e.Graphics.DrawRectangle(pen,
                    2, 2,
                    this.Width - 4, this.Height - 4);
        }

        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            // SELECT_BUTTON cancels the popup, but the message is still passed to the base
            // handler, whose result is returned.
            if (msg.Msg == MESSAGES.SELECT_BUTTON)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            return base.OnMessage(msg);
        }

        class ListItem
        {
            public string Key;

            public ListItem(string Text)
            {
                this.Key = Text;
            }

            public override string ToString()
            {
                return Language.GetString(Key);
            }
        }
    }
}

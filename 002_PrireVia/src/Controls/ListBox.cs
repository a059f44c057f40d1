using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelmeZo;

namespace Controls
{
    /// <summary>
    /// Skinned list that draws Rows rows per column in the skin's font and colours, keeps the
    /// selected row inside the shown window and selects by click, wheel and cursor keys.
    /// </summary>
    [DefaultEvent("Click")]
    public class ListBox : MelmeZo.Controls.ListBox
    {
        private const int SCROLLBAR_WIDTH = 20;

        private int miSelectedIndex = -1;
        private int miTopIndex = 0;
        private int miColumns = 1;
        private MelmeZo.Skin.FontStyle mFontStyle = MelmeZo.Skin.FontStyle.ListBox;

        public ListBox()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.Transparent;
        }

        [Category("MelmeZo"), DefaultValue(typeof(MelmeZo.Skin.FontStyle), "ListBox")]
        public MelmeZo.Skin.FontStyle FontStyle
        {
            get { return mFontStyle; }
            set
            {
                mFontStyle = value;
                Invalidate();
            }
        }

        [Category("MelmeZo"), DefaultValue(1)]
        public int Columns
        {
            get { return miColumns; }
            set
            {
                miColumns = value;
                ShowSelected();
                Invalidate();
            }
        }

        [Category("MelmeZo"), DefaultValue(6)]
        public override int Rows
        {
            get { return base.Rows; }
            set
            {
                base.Rows = value;
                ShowSelected();
                Invalidate();
            }
        }

        /// <summary>
        /// Rows below 1 (a designer value of 0) still lay out one row.
        /// </summary>
        private int ShownRows
        {
            get { return Math.Max(1, Rows); }
        }

        /// <summary>
        /// The number of items the window shows at once.
        /// </summary>
        private int PageSize
        {
            get { return ShownRows * Math.Max(1, miColumns); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int SelectedIndex
        {
            get { return miSelectedIndex; }
            set
            {
                // Out of range values are pulled to the last item, or to -1 (nothing) for an
                // empty list.
                if (value >= Items.Count)
                    value = Items.Count - 1;
                if (value < -1)
                    value = -1;
                if (value == miSelectedIndex)
                    return;
                miSelectedIndex = value;
                ShowSelected();
                Invalidate();
                RaiseSelectedIndexChanged();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override object SelectedItem
        {
            get
            {
                if (miSelectedIndex >= 0 && miSelectedIndex < Items.Count)
                    return Items[miSelectedIndex];
                return null;
            }
            set { Select(value); }
        }

        /// <summary>
        /// Selects the given item; null clears the selection and an item not in the list leaves it
        /// as it is.
        /// </summary>
        public override void Select(object obj)
        {
            if (obj == null)
                SelectedIndex = -1;
            else if (Items.Contains(obj))
                SelectedIndex = Items.IndexOf(obj);
        }

        /// <summary>
        /// Selects the first item shown with the given text; no match leaves the selection as it
        /// is.
        /// </summary>
        public override void Select(string text)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null && (Items[i].ToString() == text || GetText(Items[i]) == text))
                {
                    SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false at the end of the list, so the message goes on to the dialog.
        /// </summary>
        public override bool SelectNext()
        {
            if (miSelectedIndex >= Items.Count - 1)
                return false;
            SelectedIndex = miSelectedIndex + 1;
            return true;
        }

        public override bool SelectPrev()
        {
            if (miSelectedIndex <= 0)
                return false;
            SelectedIndex = miSelectedIndex - 1;
            return true;
        }

        /// <summary>
        /// Callers change Items directly and then call Refresh, so the selection is pulled back
        /// into the list here.
        /// </summary>
        public override void Refresh()
        {
            if (miSelectedIndex >= Items.Count)
                miSelectedIndex = Items.Count - 1;
            ShowSelected();
            base.Refresh();
        }

        /// <summary>
        /// Moves the window so the selected item is shown.
        /// </summary>
        private void ShowSelected()
        {
            int page = PageSize;
            if (miSelectedIndex >= 0)
            {
                if (miSelectedIndex < miTopIndex)
                    miTopIndex = miSelectedIndex;
                else if (miSelectedIndex >= miTopIndex + page)
                    miTopIndex = miSelectedIndex - page + 1;
            }
            if (miTopIndex > Math.Max(0, Items.Count - page))
                miTopIndex = Math.Max(0, Items.Count - page);
        }

        private bool HasScrollBar
        {
            get { return Items.Count > PageSize; }
        }

        private Rectangle ItemArea
        {
            get
            {
                Rectangle rc = ClientRectangle;
                if (HasScrollBar)
                    rc.Width -= SCROLLBAR_WIDTH;
                return rc;
            }
        }

        /// <summary>
        /// Cells run down a column first, then on to the next column.
        /// </summary>
        private RectangleF GetCellBounds(int cell)
        {
            Rectangle area = ItemArea;
            float height = (float)area.Height / ShownRows;
            float width = (float)area.Width / Math.Max(1, miColumns);
            return new RectangleF(area.X + (cell / ShownRows) * width, area.Y + (cell % ShownRows) * height, width, height);
        }

        /// <summary>
        /// Returns the index of the item under the point, or -1.
        /// </summary>
        private int IndexFromPoint(Point pt)
        {
            for (int cell = 0; cell < PageSize && miTopIndex + cell < Items.Count; cell++)
            {
                if (GetCellBounds(cell).Contains(pt))
                    return miTopIndex + cell;
            }
            return -1;
        }

        /// <summary>
        /// The text shown for an item; translated where the item does not translate itself.
        /// </summary>
        private static string GetText(object item)
        {
            if (item is string)
                return Language.GetString((string)item);
            if (item is ListBoxBackItem)
                return Language.GetString("Back");
            return item.ToString();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Focus();
                int index = IndexFromPoint(e.Location);
                if (index >= 0)
                {
                    SelectedIndex = index;
                    RaiseClick();
                }
            }
            // A right click stands for the Apps key.
            if (e.Button == MouseButtons.Right)
                MelmeZo.Message.PostMessage(this, MelmeZo.Message.MESSAGES.USER_RIGHT_CLICK);
            base.OnMouseClick(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Up || keyData == Keys.Down)
                return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// A click with no row selected is taken here, so no screen gets a click without a row.
        /// </summary>
        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            if (msg.Msg == MelmeZo.Message.MESSAGES.USER_CLICK && SelectedItem == null)
                return true;
            return base.OnMessage(msg);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && SelectedItem == null)
                return;
            if (e.KeyCode == Keys.Down)
                SelectNext();
            if (e.KeyCode == Keys.Up)
                SelectPrev();
            base.OnKeyDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ShowSelected();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            RectangleF first = GetCellBounds(0);
            Font font = MelmeZo.Skin.Current.ScaledFont(mFontStyle, (int)first.Height);
            using (SolidBrush text = new SolidBrush(MelmeZo.Skin.Current.Color[MelmeZo.Skin.ColorTyp.Text]))
            using (SolidBrush high = new SolidBrush(MelmeZo.Skin.Current.Color[MelmeZo.Skin.ColorTyp.Highlight]))
            using (Pen line = new Pen(MelmeZo.Skin.Current.Color[MelmeZo.Skin.ColorTyp.Text], 2))
            {
                for (int cell = 0; cell < PageSize && miTopIndex + cell < Items.Count; cell++)
                {
                    int index = miTopIndex + cell;
                    RectangleF rc = GetCellBounds(cell);
                    if (index == miSelectedIndex)
                        g.FillRectangle(high, rc.X + 2, rc.Y + 1, rc.Width - 4, rc.Height - 2);
                    PaintItem(g, Items[index], rc, font, text, line);
                }

                if (HasScrollBar)
                {
                    // The thumb's size and place show the shown window within the whole list.
                    Rectangle bar = new Rectangle(ClientRectangle.Right - SCROLLBAR_WIDTH, 0, SCROLLBAR_WIDTH, ClientRectangle.Height);
                    g.DrawRectangle(line, bar.X + 4, bar.Y + 1, bar.Width - 6, bar.Height - 3);
                    float thumbHeight = Math.Max(8f, (float)bar.Height * PageSize / Items.Count);
                    float thumbTop = (bar.Height - thumbHeight) * miTopIndex / (Items.Count - PageSize);
                    g.FillRectangle(high, bar.X + 6, bar.Y + thumbTop + 3, bar.Width - 10, thumbHeight - 6);
                }
            }
        }

        private void PaintItem(Graphics g, object item, RectangleF rc, Font font, Brush text, Pen line)
        {
            StringFormat near = new StringFormat(StringFormatFlags.NoWrap);
            near.LineAlignment = StringAlignment.Center;
            near.Trimming = StringTrimming.EllipsisCharacter;
            StringFormat far = new StringFormat(near);
            far.Alignment = StringAlignment.Far;

            RectangleF rcText = new RectangleF(rc.X + 10, rc.Y, rc.Width - 20, rc.Height);

            if (item == null)
                return;

            if (item is IListBoxPaintItem)
            {
                ((IListBoxPaintItem)item).OnPaint(this, g, rc);
            }
            else if (item is ListBoxSeperatorItem)
            {
                g.DrawLine(line, rcText.Left, rc.Y + rc.Height / 2, rcText.Right, rc.Y + rc.Height / 2);
                ((ListBoxSeperatorItem)item).OnPaint(this, g, rc);
            }
            else if (item is IListBoxBackItem)
            {
                // A small arrow marks the way back.
                float h = rc.Height / 4;
                float y = rc.Y + rc.Height / 2;
                g.FillPolygon(text, new PointF[] { new PointF(rcText.X, y), new PointF(rcText.X + h, y - h), new PointF(rcText.X + h, y + h) });
                rcText.X += h * 2;
                rcText.Width -= h * 2;
                g.DrawString(GetText(item), font, text, rcText, near);
            }
            else if (item is MelmeZo.Menu.MenuItem)
            {
                MelmeZo.Menu.MenuItem mi = (MelmeZo.Menu.MenuItem)item;
                if (mi.IsSeperator)
                {
                    g.DrawLine(line, rcText.Left, rc.Y + rc.Height / 2, rcText.Right, rc.Y + rc.Height / 2);
                }
                else if (mi.Data.Count > 0 && mi.Data[0] != null)
                {
                    // The first data entry is the value column, right aligned in the right half.
                    RectangleF left = new RectangleF(rcText.X, rcText.Y, rcText.Width / 2, rcText.Height);
                    RectangleF right = new RectangleF(rcText.X + rcText.Width / 2, rcText.Y, rcText.Width / 2, rcText.Height);
                    g.DrawString(mi.ToString(), font, text, left, near);
                    g.DrawString(Language.GetString(mi.Data[0].ToString()), font, text, right, far);
                }
                else
                {
                    g.DrawString(mi.ToString(), font, text, rcText, near);
                }
            }
            else if (item is ColorListItem)
            {
                // The colour swatch is a square in front of the name.
                float side = rc.Height - 10;
                RectangleF swatch = new RectangleF(rcText.X, rc.Y + 5, side, side);
                using (SolidBrush b = new SolidBrush(((ColorListItem)item).Color))
                    g.FillRectangle(b, swatch);
                g.DrawRectangle(Pens.Black, swatch.X, swatch.Y, swatch.Width, swatch.Height);
                rcText.X += side + 10;
                rcText.Width -= side + 10;
                g.DrawString(item.ToString(), font, text, rcText, near);
            }
            else if (item is FontListItem)
            {
                // Each font is shown in itself, scaled down to the row.
                Font f = ((FontListItem)item).Font;
                using (Font shown = new Font(f.FontFamily, Math.Max(1f, Math.Min(f.GetHeight(), rc.Height - 5)), f.Style, GraphicsUnit.Pixel))
                    g.DrawString(item.ToString(), shown, text, rcText, near);
            }
            else if (item is ListBoxItem && ((ListBoxItem)item).SubItems.Count > 0)
            {
                // The text takes the left half; the sub items share the right half.
                ListBoxItem lbi = (ListBoxItem)item;
                float width = rcText.Width / 2 / lbi.SubItems.Count;
                g.DrawString(lbi.ToString(), font, text, new RectangleF(rcText.X, rcText.Y, rcText.Width / 2, rcText.Height), near);
                for (int i = 0; i < lbi.SubItems.Count; i++)
                    g.DrawString(lbi.SubItems[i].ToString(), font, text, new RectangleF(rcText.X + rcText.Width / 2 + i * width, rcText.Y, width, rcText.Height), far);
            }
            else
            {
                g.DrawString(GetText(item), font, text, rcText, near);
            }
        }
    }
}

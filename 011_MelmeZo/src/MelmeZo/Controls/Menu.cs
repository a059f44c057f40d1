/*
 * Provides a base menu control that keeps a list of menu items and turns keyboard, mouse-wheel and
 * application messages into click and selection calls. Selection, display and row members are
 * virtual and return fixed defaults here, so derived menus supply the real behaviour while
 * OnMessage, OnMouseWheel and OnKeyDown route input to them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelmeZo.Interfaces;

namespace MelmeZo.Controls
{
    [DefaultProperty("Items"), DefaultEvent("Click")]
    public class Menu : UserControl, MelmeZo.Interfaces.Control
    {
        private System.ComponentModel.IContainer components = null;

        public Menu()
        {
            // These styles are set before InitializeComponent because it assigns a transparent
            // BackColor, which WinForms rejects unless SupportsTransparentBackColor is already
            // enabled.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            InitializeComponent();
        }


        /// <summary>
        /// Display a item
        /// </summary>
        /// <param name="item">Item to show</param>
        public virtual void Show(MelmeZo.Menu.MenuItem item)
        {
        }

        /// <summary>
        /// The base menu has nothing to go back to, so it reports false; overriding menus return
        /// true when they handled it.
        /// </summary>
        public virtual bool Back()
        {
            return false;
        }


        private List<MelmeZo.Menu.MenuItem> mItems = new List<MelmeZo.Menu.MenuItem>();

        [Category("MelmeZo"), Description("Get a list of items which is displayed")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual List<MelmeZo.Menu.MenuItem> Items
        {
            get { return mItems; }
            set { mItems = value; }
        }

        internal class MenuComparer : IComparer<MelmeZo.Menu.MenuItem>
        {
            #region IComparer<MenuItem> Members

            public int Compare(MelmeZo.Menu.MenuItem x, MelmeZo.Menu.MenuItem y)
            {
                // Identical references are equal without reading Text; otherwise the order follows
                // the culture-sensitive string comparison of the item texts.
                if (x == y) return 0;
                return x.Text.CompareTo(y.Text);
            }

            #endregion
        }
        public virtual void Sort()
        {
            // Sorts the Items list in place, so item positions and indexes change for every caller
            // holding the list.
            mItems.Sort(new MenuComparer());
        }

        [Browsable(false)]
        [Category("MelmeZo")]
        public virtual MelmeZo.Menu.MenuItem SelectedItem
        {
            get { return null; }
            set
            {
            }
        }

        public virtual void Select(MelmeZo.Menu.MenuItem obj)
        {
        }

        public virtual void Select(string text)
        {
        }

        public virtual int SelectedIndex
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public virtual bool SelectNext()
        {
            // The base implementation claims the move as handled without changing anything;
            // OnMessage passes this result on.
            return true;
        }

        public virtual bool SelectPrev()
        {
            return true;
        }

        [Category("MelmeZo")]
        [Description("Get or set count of rows")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int Rows { get { return 0; } set { } }

        /// <summary>
        /// Processes the message and returns true, if this control is responsible
        /// </summary>
        /// <param name="msg">Message to process</param>
        public virtual bool OnMessage(Message.MSG msg)
        {
            // Skips messages this menu posted itself, such as the right click posted from
            // OnKeyDown.
            if (msg.Sender == this)
                return false;
            switch (msg.Msg)
            {
                case Message.MESSAGES.USER_CLICK:
                    OnClick(new EventArgs());
                    return true;
                // Left moves to the next item and right to the previous one; the returned value
                // tells the sender whether the menu handled it.
                case Message.MESSAGES.USER_LEFT:
                    return this.SelectNext();
                case Message.MESSAGES.USER_RIGHT:
                    return this.SelectPrev();
                case Message.MESSAGES.SYSTEM_SKIN_CHANGED:
                    // A skin change re-runs the resize logic to refresh the layout, but returns
                    // false so other controls still receive the message.
                    this.OnResize(null);
                    break;
                case Message.MESSAGES.USER_RIGHT_CLICK:
                    break;
            }
            return false;
        }


        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // One wheel notch is 120, so Delta 240 gives two SelectPrev calls and -120 one
            // SelectNext; a Delta below 120 in size truncates to 0 and does nothing.
            int delta = e.Delta / 120;
            if (delta > 0)
            {
                for (int i = 0; i <= delta-1; i++)
                {
                    SelectPrev();
                }
            }
            else if (delta < 0)
            {
                for (int i = 0; i <= Math.Abs(delta)-1; i++)
                {
                    SelectNext();
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                OnClick(new EventArgs());

            if (e.KeyCode == Keys.Apps)
                Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK);

            base.OnKeyDown(e);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on explicit disposal, not from the finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = System.Drawing.Color.Transparent;
            this.ResumeLayout(false);
        }
    }
}

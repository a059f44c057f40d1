/*
 * An owner-painted list control whose entries live in Items. It takes navigation and clicks from
 * the mouse wheel, Return and Apps keys, and messages passed to OnMessage. All of these go through
 * virtual selection members. Search narrows Items through a keyboard dialog, keeping the full list
 * in mInitialItems until Reset restores it. Nested types supply sorting, marker items and display
 * wrappers for entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using MelmeZo.Interfaces;
using MelmeZo;

namespace MelmeZo.Controls
{
    [DefaultEvent("Click")]
    public class ListBox : UserControl, MelmeZo.Interfaces.Control
    {
        /// <summary>
        /// True while mItems holds a search result; Search and Reset use it to tell whether
        /// mInitialItems still holds the full list.
        /// </summary>
        private bool mFiltered = false;  
        private List<object> mItems = new List<object>();
        private List<object> mInitialItems = new List<object>();
        private int miRows = 6;
        private System.ComponentModel.IContainer components = null;

        public ListBox()
        {
            InitializeComponent();

            // User painting with double buffering, done entirely in WM_PAINT, avoids flicker;
            // Selectable lets the control take focus and so receive key events.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.Selectable, true);
        }

        public bool IsFiltered
        {
            get {
                return mFiltered;
            }
            set {
                mFiltered = value;
            }
        }

        public event EventHandler SelectedIndexChanged;
        public new event EventHandler Click;

        public void RaiseSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, new EventArgs());
        }

        public void RaiseClick()
        {
            if (Click != null)
                Click(this, new EventArgs());
        }

        /// <summary>
        /// Puts ListBoxBackItem entries before everything else and orders the rest by their
        /// ToString text. Identical references, including two nulls, compare equal before any type
        /// test.
        /// </summary>
        internal class ListBoxComparer : IComparer<object>
        {
            #region IComparer<object> Members

            public int Compare(object x, object y)
            {
                if (x == y) // == null ==> no problem
                {
                    return 0;
                }
                else if (x is ListBoxBackItem)
                {
                    return -1;
                }
                else if (y is ListBoxBackItem)
                {
                    return 1;
                }
                else
                {
                    return x.ToString().CompareTo(y.ToString());
                }
            }

            #endregion
        }

        [Description("Get a list of items which is displayed"),
        Category("MelmeZo"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]        
        public List<object> Items
        {
            get{
                return mItems;
            }
        }

        public void Sort()
        {
            mItems.Sort(new ListBoxComparer());
        }

        /// <summary>
        /// These selection members have inert bodies here. OnMessage, OnMouseWheel and TextChange
        /// all call them, so an override changes all three.
        /// </summary>
        [Category("MelmeZo"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        virtual public object SelectedItem { get { return null; } set {} }
        virtual public void Select(object obj)
        {

        }
        
        virtual public void Select(string text)
        {

        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        virtual public int SelectedIndex { get{return 0;} set {} }
        virtual public bool SelectNext()
        {
            return true;
        }
        virtual public bool SelectPrev()
        {
            return true;
        }

        [Description("Get or set count of rows"),
        Category("MelmeZo"),
        DefaultValue(6)]
        virtual public int Rows 
        { 
            get{return miRows;}
            set{miRows = value;}
        }

        /// <summary>
        /// Messages the control posted itself are ignored. USER_LEFT maps to SelectNext and
        /// USER_RIGHT to SelectPrev, and their result is returned. SYSTEM_SKIN_CHANGED reruns the
        /// resize logic but returns false.
        /// </summary>
        virtual public bool OnMessage(Message.MSG msg)
        {
            if (msg.Sender != this) // handels bei nicht selbstsendern
            {
                switch (msg.Msg)
                {
                    case Message.MESSAGES.USER_CLICK:
                        RaiseClick();
                        return true;
                    case Message.MESSAGES.USER_LEFT:
                        return SelectNext();
                    case Message.MESSAGES.USER_RIGHT:
                        return SelectPrev();
                    case Message.MESSAGES.SYSTEM_SKIN_CHANGED:
                        OnResize(null);
                        break;
                }
            }
            return false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Delta is 120 per wheel notch and integer division drops partial notches: Delta 240
            // gives two SelectPrev calls, -120 gives one SelectNext, and 60 gives none.
            int iDiff = e.Delta / 120;
            if (iDiff > 0)
            {
                for (int i = 0; i <= iDiff - 1; ++i)
                {
                    SelectPrev();
                }
            }
            else if (iDiff < 0)
            {
                for (int i = 0; i <= Math.Abs(iDiff) - 1; ++i)
                {
                    SelectNext();
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                RaiseClick();
            // Apps is the context-menu key, so it posts the same message as a right click does on
            // Button.
            if (e.KeyCode == Keys.Apps)
                Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK);
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Marker and paint-hook types for entries of Items. The back, next and separator
        /// interfaces declare no members, so only the type is tested, as ListBoxComparer and
        /// TextChange do with ListBoxBackItem.
        /// </summary>
        public interface IListBoxPaintItem
        {
            void OnPaint(ListBox lb, Graphics g, RectangleF rect);
        }

        public interface IListBoxBackItem
        {
        }

        public interface IListBoxNextItem
        {
        }

        public interface IListBoxSeperatorItem
        {
        }

        public class ListBoxBackItem : IListBoxBackItem
        {
            public object Tag = null;
        }

        public class ListBoxNextItem : IListBoxNextItem
        {
            public object Tag = null;
        }

        public class ListBoxSeperatorItem : IListBoxSeperatorItem
        {
            public object Tag = null;
            public virtual void OnPaint(ListBox lb, Graphics g, RectangleF rect)
            {
            }
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.DoubleBuffered = true;
            this.ResumeLayout(false);
        }

        #region Search
        /// <summary>
        /// Restores the full list if a search is active; otherwise it snapshots the current items
        /// into mInitialItems. It then opens the keyboard dialog with a copy of the items and with
        /// TextChange as the callback for each narrowed list. mFiltered is set before the dialog
        /// opens, so a second Search restores the snapshot rather than overwriting it.
        /// </summary>
        public void Search(string initialText, bool caseSensitive)
        {
            if (mFiltered) // bereits gefilter! ==> nur auf ursprüngliche Liste zurückkehren
                Reset();
            else
            {  // erste Filterung ==> ursprüngliche Liste speichern
                mInitialItems.Clear();
                mInitialItems.AddRange(mItems);
                Refresh();
            }
            List<object> actualPossibilities = new List<object>(mItems);
            mFiltered = true;
            Forms.KeyboardDialog.Show(initialText, actualPossibilities, TextChange, caseSensitive);
        }

        /// <summary>
        /// Copies mInitialItems back into the list, so when no snapshot was taken the list is
        /// emptied.
        /// </summary>
        public void Reset()
        {
            mItems.Clear();
            mItems.AddRange(mInitialItems);
            mFiltered = false;
            Refresh();
        }

        /// <summary>
        /// Replaces the shown items with the dialog's current matches and keeps a leading back item
        /// at the top, even when the filter removed it. Example: [Back, A, B] filtered to [B]
        /// becomes [Back, B], and 1 is assigned to SelectedIndex. For a DirListBox.ElementBack the
        /// index stays 0.
        /// </summary>
        private void TextChange(object sender, List<object> actualPossibilities)
        {
            ListBoxBackItem listBoxBackItem = null;
            DirListBox.ElementBack backItem = null;
            int i=0;

            if (mItems.Count > 0 && mItems[0] is ListBoxBackItem)
            {
                listBoxBackItem = (ListBoxBackItem)mItems[0];
                i = 1;
            }
            else if (mItems.Count > 0 && mItems[0] is DirListBox.ElementBack)
            {
                backItem = (DirListBox.ElementBack)mItems[0];
            }
            mItems.Clear();
            // neue Übersicht ist dabei sich einzustellen
            mItems.AddRange(actualPossibilities);

            if (listBoxBackItem != null)
            {
                if (!mItems.Contains(listBoxBackItem))
                {
                    mItems.Insert(0, listBoxBackItem);
                }
            }
            else if (backItem != null)
            {
                if (!mItems.Contains(backItem))
                {
                    mItems.Insert(0, backItem);
                }
            }
            Refresh();
            SelectedIndex = i; // z.B. BackItem anwählen
        }
        #endregion

        /// <summary>
        /// Wraps an element or a fixed text for display. Text returns the fixed text if it is set
        /// and otherwise the element's ToString; ToString makes the same choice but passes the
        /// result through Language.GetString.
        /// </summary>
        public class ListBoxItem
        {
            public object Tag;
            public Rectangle Bounds;
            private object mElement = "";
            private string mtText = null;
            public List<ListBoxItem> SubItems = new List<ListBoxItem>();

            public ListBoxItem(string Text)
            {
                mtText = Text;
            }

            public string Text
            {
                get
                {
                    return mtText != null ? mtText : mElement.ToString();
                }
                set
                {
                    mtText = value;
                }
            }

            public ListBoxItem(object Element)
            {
                mElement = Element;
            }

            /// <summary>
            /// subElement is typed object, so the nested item uses the object constructor even when
            /// a string is passed, and its fixed text stays null.
            /// </summary>
            public ListBoxItem(object Element, object subElement)
            {
                mElement = Element;
                SubItems.Add(new ListBoxItem(subElement));
            }

            public override string ToString()
            {
                if (mtText != null)
                    return Language.GetString(mtText);
                else
                    return Language.GetString(mElement.ToString());
            }
        }

        public class ColorListItem : ListBoxItem
        {
            public Color Color;

            public ColorListItem(string name, string color)
                : base(name)
            {
                // The colour is a known name or an HTML code such as "#BC8F8F".
                Color = ColorTranslator.FromHtml(color);
            }
        }

        public class FontListItem : ListBoxItem
        {
            public Font Font;

            public FontListItem(Font f)
                : base(f.FontFamily.Name)
            {
                Font = f;
            }

            /// <summary>
            /// Returns the font name untranslated, unlike the base, which passes the family name
            /// through Language.GetString.
            /// </summary>
            public override string ToString()
            {
                return Font.Name;
            }
        }
    }
}

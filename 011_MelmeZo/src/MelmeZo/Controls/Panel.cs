using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace MelmeZo.Controls
{
    /// <summary>
    /// Contains controls and can layout it. 
    /// 
    /// </summary>
    [ProvideProperty("Faktor", typeof(Control))]
    [ProvideProperty("Docking", typeof(Control))]
    public class Panel : System.Windows.Forms.Panel, IExtenderProvider, System.ComponentModel.ISupportInitialize
    {
        #region Attribute
        private Image mBackgroundImage = null;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Property
        /// <summary>
        /// Image that shown as Background
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Image BackgroundImage
        {
            // Always returns null, so the base class never paints the image itself; the image is
            // stored in Background and stretched in OnPaint.
            get { return null; }
            set { Background = value; }
        }

        /// <summary>
        /// Image layout
        /// </summary>
        /// <seealso cref="BackgroundImage"/>
        public override ImageLayout BackgroundImageLayout
        {
            get { return ImageLayout.None; }
            // Layout is forced to None because OnPaint always stretches the image over the whole
            // client area.
            set { base.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;}
        }

        /// <summary>
        /// Image that shown as Background
        /// </summary>
        [Category("MelmeZo")]
        public Image Background
        {
            get { return mBackgroundImage; }
            set { mBackgroundImage = value; Invalidate(); }
        }
        #endregion

        #region Konstruktoren
        
        /// <summary>
        /// Initialize a new instance of <see t="Panel"/>
        /// </summary>
        public Panel()
        {
            InitializeComponent();

            // With UserPaint and AllPaintingInWmPaint the background is painted only in OnPaint,
            // so a stretched image does not flicker.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        #endregion

        #region Methoden
        
        /// <summary>
        /// Shows background
        /// </summary>
        ///<seealso cref="Background"/>
        ///<seealso cref="OnPaint"/>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mBackgroundImage != null)
                e.Graphics.DrawImage(mBackgroundImage, 0, 0, Width, Height);
        }


        bool mfInitialize = false;
        List<ControlLayout> mControls = new List<ControlLayout>();
        class ControlLayout
        {
            public double Faktor;
            public DOCK dock;
            public Control Control;
            public ControlLayout(Control c)
            {
                Control = c;
                Faktor = 1;
                dock = DOCK.None;
            }
        }
        ControlLayout GetControlLayout(Control c)
        {
            // search control;
            foreach (ControlLayout cl in mControls)
                if (cl.Control == c)
                    return cl;
            return null;
        }


        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            AddControl(e.Control);
        }

        private ControlLayout AddControl(Control c)
        {
            ControlLayout cl = GetControlLayout(c);
            if (cl == null)
            {
                // Only controls with no parent or with this panel as parent are tracked; a control
                // that has moved to another parent is dropped from the list.
                if (c.Parent == null || c.Parent == this)
                {
                    cl = new ControlLayout(c);
                    mControls.Add(cl);
                }
            }
            else
            {
                if (c.Parent != null && c.Parent != this)
                {
                    mControls.Remove(cl);
                    return null;
                }
            }

            return cl;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            ControlLayout c = GetControlLayout(e.Control);
            if (c != null)
                mControls.Remove(c);
        }


        #region extender
        public bool CanExtend(object extendee)
        {
            // The Faktor and Docking properties appear only on direct children of this panel.
            return extendee is Control && (((Control)extendee).Parent == this);
        }

        [Category("MelmeZo")]
        [DefaultValue(0d)]
        public double GetFaktor(Control c)
        {
            // Reading a value also registers the control, so designer calls can come before
            // OnControlAdded.
            ControlLayout cl = AddControl(c);
            if (cl != null)
                return cl.Faktor;
            return 0;
        }

        /// <summary>
        /// Set Faktor value and exend control by faktor property
        /// </summary>
        /// <param name="c"></param>
        /// <param name="f"></param>
        [Category("MelmeZo")]
        public void SetFaktor(Control c, double f)
        {
            ControlLayout cl = AddControl(c);
            
            if (cl != null)
            {
                cl.Faktor = f;

                // layout Controls
                OnResize(null);
            }
        }


        [DefaultValue(DOCK.None)]
        [Category("MelmeZo")]
        public DOCK GetDocking(Control c)
        {
            ControlLayout cl = AddControl(c);
            if (cl != null)
                return cl.dock;
            return DOCK.None;

        }

        [Category("MelmeZo")]
        public void SetDocking(Control c, DOCK d)
        {
            ControlLayout cl = AddControl(c);
            if (cl != null)
            {
                cl.dock = d;

                // layout Controls
                OnResize(null);
            }
        }

        #endregion

        /// <summary>
        /// Layouts controls
        /// </summary>
        /// <seealso cref="SetFaktor"/>
        /// <seealso cref="SetDocking"/>
        /// <example>
        /// <code lang="C#">
        /// this.panel1.SetDocking(this.button2, MelmeZo.Controls.Panel.DOCK.Left);
        /// this.panel1.SetFaktor(this.button1, 1);
        /// this.panel1.SetFaktor(this.button2, 1);
        /// </code>
        /// </example>
        /// 
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            // Between BeginInit and EndInit the layout is skipped, because factors and docking are
            // still being set; EndInit runs it once.
            if (mfInitialize)
                return;

            // order controls
            mControls.Sort(new TabIndexSorter());

            // faktor = part of control height at the height of panel
            int left = 0;
            int right = 0;
            List<ROW> rows = new List<ROW>();
            List<ControlLayout> prevControls = null;
            List<ControlLayout> LeftControls = new List<ControlLayout>();
            List<ControlLayout> RightControls = new List<ControlLayout>();
            foreach (ControlLayout cl in mControls)
            {
                switch (cl.dock)
                {
                    case DOCK.Left:
                        // Scales the docked control to the full panel height while keeping its
                        // aspect ratio, e.g. 40x20 in a 60 high panel becomes 120x60. A panel of
                        // zero height leaves the size as it is, so the control never gets zero
                        // height to divide by on the next layout.
                        if (Height > 0)
                            cl.Control.Size = new Size(cl.Control.Width * Height / cl.Control.Height, this.Height);
                        left += cl.Control.Width;
                        LeftControls.Add(cl);
                        break;
                    case DOCK.Right:
                        if (Height > 0)
                            cl.Control.Size = new Size(cl.Control.Width * Height / cl.Control.Height, this.Height);
                        right += cl.Control.Width;
                        RightControls.Add(cl);
                        break;
                    // NextControl entries are collected until the next ordinary control, which
                    // then takes them as its left neighbours, so they must come before that
                    // control in tab order.
                    case DOCK.NextControl:
                        if (prevControls == null)
                            prevControls = new List<ControlLayout>();
                        prevControls.Add(cl);
                        break;
                    case DOCK.PrevControl:
                        // PrevControl attaches to the row created last; if no ordinary control
                        // came earlier in tab order, there is no row and it is not positioned.
                        if (rows.Count > 0)
                            rows[rows.Count - 1].AddNextControl(cl);
                        break;
                    // Every None entry starts a new row; NextControl entries after the last None
                    // entry never get a row and are not positioned.
                    default:
                        rows.Add(new ROW(cl));
                        rows[rows.Count - 1].prevControls = prevControls;
                        prevControls = null;
                        break;
                }
            }

            //Calculate total height of rows
            double totalHeight = 0;
            foreach (ROW row in rows)
                totalHeight += row.HeightFact;

            int border = 0;
            int rowsHeight = 0;
            if (rows.Count > 0)
            {
                // Gap between rows is 5% of one equal row share, at least 1 pixel; e.g. a 200 high
                // panel with 4 rows gives 200/4*0.05 = 2.
                border = (int)(Height / rows.Count * 0.05); // broader of border line.
                if (!(border > 0)) border = 1;
                // Height of one factor unit with the gaps taken off; e.g. height 200, total factor
                // 4, border 2, 4 rows gives 50 - 2 + 0.5 = 48.
                rowsHeight = (int)(Height / totalHeight - border + (double)border / rows.Count);
            }
            // Each left or right docked control also takes one gap, so the row area starts and
            // ends past these gaps.
            left += border * LeftControls.Count;
            right += border * RightControls.Count;
            int top = 0;
            int l;
            int r;
            foreach (ROW row in rows)
            {
                l = left;
                r = Width - right;
                if (row.prevControls != null)
                {
                    foreach (ControlLayout cl in row.prevControls)
                    {
                        // A neighbour uses its own factor for height and keeps its aspect ratio
                        // for width, so rows pack left to right from l. A height that truncates
                        // to zero leaves its bounds as they are, so no later layout divides by it.
                        int h = (int)(rowsHeight * cl.Faktor);
                        int w = cl.Control.Width * h / cl.Control.Height;
                        if (h > 0)
                            cl.Control.SetBounds(l, top, w, h);
                        l += w + border;
                    }
                }

                if (row.nextControls != null)
                {
                    foreach (ControlLayout cl in row.nextControls)
                    {
                        int h = (int)(rowsHeight * cl.Faktor);
                        int w = cl.Control.Width * h / cl.Control.Height;
                        // Next neighbours are placed from the right edge inward, in tab order.
                        if (h > 0)
                            cl.Control.SetBounds(r - w, top, w, h);
                        r -= w + border;
                    }
                }

                // The main control fills what is left between the neighbours, with at least 1
                // pixel of width even if the neighbours overlap.
                int iw = r - l;
                if (!(iw > 0))
                    iw = 1;
                row.ControlLayout.Control.SetBounds(l, top, iw,
                 (int)(rowsHeight * row.ControlLayout.Faktor));

                // Moves down by this control's own height, not by the row's HeightFact, so a
                // taller neighbour can overlap the next row.
                top += (int)(rowsHeight * row.ControlLayout.Faktor)+border;
            }

            // layout left docks
            l = 0;
            foreach (ControlLayout cl in LeftControls)
            {
                cl.Control.Location = new Point(l, 0);
                l += cl.Control.Width + border;
            }

            // layout right docks
            r = Width;
            foreach (ControlLayout cl in RightControls)
            {
                cl.Control.Location = new Point(r - cl.Control.Width, 0);
                r -= cl.Control.Width + border;
            }
        }

        private class TabIndexSorter : IComparer<ControlLayout>
        {
            public int Compare(ControlLayout x, ControlLayout y)
            {
                return x.Control.TabIndex.CompareTo(y.Control.TabIndex);
            }
        }

        /// <summary>
        /// manage all controls in a row
        /// </summary>
        private class ROW
        {
            public List<ControlLayout> prevControls;
            public ControlLayout ControlLayout;
            public List<ControlLayout> nextControls = new List<ControlLayout>();
            public ROW(ControlLayout c)
            {
                ControlLayout = c;
            }

            // add next neighbor control
            public void AddNextControl(ControlLayout c)
            {
                if (nextControls == null)
                    nextControls = new List<ControlLayout>();
                nextControls.Add(c);
            }

            // calculate height of faktor
            public double HeightFact
            {
                // The row height factor is the largest factor of the main control and its
                // neighbours.
                get
                {
                    double f = ControlLayout.Faktor;

                    // Prüfen ob ein Next Control grösser als dies Control ist
                    if (nextControls != null)
                    foreach (var x in nextControls)
                        if (f < x.Faktor)
                            f = x.Faktor;

                    // Prüfen ob ein Prev Control grösser als dies Control ist
                    if (prevControls != null)
                        foreach (var x in prevControls)
                            if (f < x.Faktor)
                                f = x.Faktor;

                    return f;
                }
            }
        }

        public enum DOCK
        {
            None,
            Left,
            Right,
            PrevControl,
            NextControl
        }

        /// <summary>
        /// Begin of runtime initialisation
        /// </summary>
        /// <seealso cref="ISupportInitialize.BeginInit"/>
        public void BeginInit()
        {
            mfInitialize = true;
        }

        /// <summary>
        /// End of runtime initialisation
        /// </summary>
        /// <seealso cref="ISupportInitialize.EndInit"/>
        public void EndInit()
        {
            mfInitialize = false;

            OnResize(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

/*
 * Implements a MelmeZo skin that surrounds the inherited MainRegion with four transparent corner
 * text regions over a background image, and supplies the control and form types the framework
 * should create. InitializeComponent sets a fixed 800-wide starting layout. OnResize then rebuilds
 * every bound from the current size, so the top and bottom strips each take a tenth of the height.
 * Enum values not mapped here fall through to the base skin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrireVia
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class PrireVia : MelmeZo.Skin
    {
        /// <summary>
        /// Disposes the components container, and the finally block still runs base disposal if
        /// that call throws.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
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

        /// <summary>
        /// Corner regions, identified to the skin by their Key strings such as "Top left"; all four
        /// are created together in InitializeComponent.
        /// </summary>
        internal global::MelmeZo.Skin.Region Region1;
        internal global::MelmeZo.Skin.Region Region2;
        internal global::MelmeZo.Skin.Region Region3;
        internal global::MelmeZo.Skin.Region Region4;
        /// <summary>
        /// Each SetChildIndex(x, 0) moves that control to the front, so the final z-order front to
        /// back is Region4, Region3, Region2, MainRegion, Region1.
        /// </summary>
        private void InitializeComponent()
        {
            this.Region1 = new global::MelmeZo.Skin.Region();
            this.Region2 = new global::MelmeZo.Skin.Region();
            this.Region3 = new global::MelmeZo.Skin.Region();
            this.Region4 = new global::MelmeZo.Skin.Region();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // MainRegion
            // 
            this.MainRegion.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.MainRegion.Location = new System.Drawing.Point(0, 59);
            this.MainRegion.Size = new System.Drawing.Size(800, 480);
            // 
            // Region1
            // 
            this.Region1.AlignmentHorizontal = System.Drawing.StringAlignment.Near;
            this.Region1.AlignmentVertical = System.Drawing.StringAlignment.Center;
            this.Region1.BackColor = System.Drawing.Color.Transparent;
            this.Region1.Component = null;
            this.Region1.ComponentName = "";
            this.Region1.Font = new System.Drawing.Font("Arial", 24F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Region1.Key = "Top left";
            this.Region1.Location = new System.Drawing.Point(0, 0);
            this.Region1.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.Region1.Name = "Region1";
            this.Region1.Size = new System.Drawing.Size(400, 55);
            this.Region1.TabIndex = 1;
            // 
            // Region2
            // 
            this.Region2.AlignmentHorizontal = System.Drawing.StringAlignment.Far;
            this.Region2.AlignmentVertical = System.Drawing.StringAlignment.Center;
            this.Region2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Region2.BackColor = System.Drawing.Color.Transparent;
            this.Region2.Component = null;
            this.Region2.ComponentName = "";
            this.Region2.Font = new System.Drawing.Font("Arial", 24F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Region2.Key = "Top right";
            this.Region2.Location = new System.Drawing.Point(400, 0);
            this.Region2.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.Region2.Name = "Region2";
            this.Region2.Size = new System.Drawing.Size(400, 55);
            this.Region2.TabIndex = 2;
            // 
            // Region3
            // 
            this.Region3.AlignmentHorizontal = System.Drawing.StringAlignment.Near;
            this.Region3.AlignmentVertical = System.Drawing.StringAlignment.Center;
            this.Region3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Region3.BackColor = System.Drawing.Color.Transparent;
            this.Region3.Component = null;
            this.Region3.ComponentName = "";
            this.Region3.Font = new System.Drawing.Font("Arial", 24F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Region3.Key = "Bottom left";
            this.Region3.Location = new System.Drawing.Point(0, 544);
            this.Region3.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.Region3.Name = "Region3";
            this.Region3.Size = new System.Drawing.Size(400, 55);
            this.Region3.TabIndex = 3;
            // 
            // Region4
            // 
            this.Region4.AlignmentHorizontal = System.Drawing.StringAlignment.Far;
            this.Region4.AlignmentVertical = System.Drawing.StringAlignment.Center;
            this.Region4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Region4.BackColor = System.Drawing.Color.Transparent;
            this.Region4.Component = null;
            this.Region4.ComponentName = "";
            this.Region4.Font = new System.Drawing.Font("Arial", 24F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Region4.Key = "Bottom right";
            this.Region4.Location = new System.Drawing.Point(400, 544);
            this.Region4.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.Region4.Name = "Region4";
            this.Region4.Size = new System.Drawing.Size(400, 55);
            this.Region4.TabIndex = 4;
            // 
            // PrireVia
            // 
            this.BackgroundImage = global::PrireVia.Properties.Resources.BackgroundMain;
            this.Controls.Add(this.Region4);
            this.Controls.Add(this.Region3);
            this.Controls.Add(this.Region2);
            this.Controls.Add(this.Region1);
            this.Name = "PrireVia";

            this.Controls.SetChildIndex(this.Region1, 0);
            this.Controls.SetChildIndex(this.MainRegion, 0);
            this.Controls.SetChildIndex(this.Region2, 0);
            this.Controls.SetChildIndex(this.Region3, 0);
            this.Controls.SetChildIndex(this.Region4, 0);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

        public PrireVia()
        {
            InitializeComponent();
        }

        public override void OnConfigChanged(EventArgs e)
        {
            base.OnConfigChanged(e);
        }

        protected override void Init()
        {
            base.Init();

            // Color is the inherited colour table indexed by ColorTyp, not System.Drawing.Color;
            // MenuActive is removed only after base.Init has run.
            Color.Remove(MelmeZo.Skin.ColorTyp.MenuActive);
        }

        protected override void OnResize(EventArgs e)
        {
            int offs;

            // Convert.ToInt32 rounds half to even: Height 600 gives 60, and 605 gives 60 because
            // 60.5 rounds to the even value.
            offs = Convert.ToInt32(Height*0.1);
            // Skips the corner regions if a resize arrives before InitializeComponent has created
            // them; MainRegion is still laid out.
            if (Region1 != null)
            {
                // Integer halving: Width 801 gives w = 400, so the right regions end at x = 800
                // and one column is left uncovered.
                int w = Width / 2;

                Region1.Bounds = new Rectangle(0, 0, w, offs);
                Region2.Bounds = new Rectangle(w, 0, w, offs);
                Region3.Bounds = new Rectangle(0, Height - offs, w, offs);
                Region4.Bounds = new Rectangle(w, Height - offs, w, offs);
            }
            // With Height 600 and offs 60, MainRegion spans y 60 to 540, between the two 60-pixel
            // strips.
            MainRegion.Bounds = new Rectangle(0, offs, Width, Height - offs * 2);
            base.OnResize(e);
        }

        #region Dialog

        public override void OnPaintDialog(MelmeZo.Forms.Dialog Dlg, PaintEventArgs e)
        {
            using (Pen pen = new Pen(Color[MelmeZo.Skin.ColorTyp.Highlight]))
                e.Graphics.DrawRectangle(pen, 0, 0, Dlg.Width - 1, Dlg.Height - 1);
        }

        public override void UpdateDialog(MelmeZo.Forms.Dialog Dlg)
        {
            Dlg.ClientRectangle.Inflate(-1, -1);
        }

        #endregion

        #region Middleware

        /// <summary>
        /// Returns a type rather than an instance.
        /// </summary>
        public override Type GetStartComponent()
        {
            return typeof(MainMenu);
        }


        /// <summary>
        /// Most mapped control kinds use this skin's Controls classes; DirListBox uses the
        /// framework's own class.
        /// </summary>
        public override Type GetControlType(MelmeZo.Controls.ControlType ControlType)
        {
            switch (ControlType)
            {
                case MelmeZo.Controls.ControlType.Button:
                    return typeof(Controls.Button);
                case MelmeZo.Controls.ControlType.DirListBox:
                    return typeof(MelmeZo.Controls.DirListBox);
                case MelmeZo.Controls.ControlType.Label:
                    return typeof(Controls.Label);
                case MelmeZo.Controls.ControlType.ListBox:
                    return typeof(Controls.ListBox);
                case MelmeZo.Controls.ControlType.Menu:
                    return typeof(Controls.Menu);
                case MelmeZo.Controls.ControlType.ProgressBar:
                    return typeof(Controls.ProgressBar);
                default:
                    return base.GetControlType(ControlType);
            }
        }

        public override Type GetFormType(MelmeZo.Forms.FormType typeEnum)
        {
            switch (typeEnum)
            {
                case MelmeZo.Forms.FormType.ColorDialog:
                    return typeof(ColorDialog);
                case MelmeZo.Forms.FormType.ContextMenu:
                    return typeof(ContextMenu);
                case MelmeZo.Forms.FormType.FontDialog:
                    return typeof(FontDialog);
                case MelmeZo.Forms.FormType.KeyboardDialog:
                    return typeof(MelmeZo.Forms.KeyboardDialog);
                case MelmeZo.Forms.FormType.MessageBox:
                    return typeof(MessageBox);
                case MelmeZo.Forms.FormType.OpenDirDialog:
                    return typeof(OpenDirDialog);
                case MelmeZo.Forms.FormType.OpenFileDialog:
                    return typeof(MelmeZo.Forms.OpenFileDialog);
                case MelmeZo.Forms.FormType.StringDictionaryDialog:
                    return typeof(MelmeZo.Forms.StringDictionaryDialog);
                case MelmeZo.Forms.FormType.StringListDialog:
                    return typeof(StringListDialog);
                case MelmeZo.Forms.FormType.InfoMessageBox:
                    return typeof(InfoMessageBox);
                default:
                    return base.GetFormType(typeEnum);
            }
        }

        #endregion

    }
}

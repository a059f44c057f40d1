/*
 * Shows an image stretched to fill the control by keeping a bitmap the size of the control.
 * Setting Image or resizing the control rebuilds that bitmap from the source. Painting then only
 * copies it at the origin. Because the base is the project's UserControl, design mode also draws
 * its outline and label underneath.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
namespace MelmeZo.Controls
{
    public class PictureBox : UserControl, ISupportInitialize
    {
        public PictureBox()
        : base()
        {
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }
        private Image mImage = null;
        public Image Image
        {
            get { return this.mImage; }
            // The cache is rebuilt at the current size before invalidating, so the new image
            // appears at once; assigning null clears the cache and painting draws nothing.
            set { this.mImage = value; this.ResizeImage(); this.Invalidate(); }
        }
        private Image mScaledImage = null;

        void ResizeImage()
        {
            // A Bitmap needs a positive width and height, so a collapsed control or a missing
            // image leaves no cache.
            if (mImage == null || Width <= 0 || Height <= 0)
            {
                this.mScaledImage = null;
                return;
            }
            this.mScaledImage = new Bitmap(Width, Height);

            using (Graphics g = Graphics.FromImage(mScaledImage))
            {
                // The whole source is stretched to the client rectangle without keeping its aspect
                // ratio: a 100x50 image in a 200x200 control is scaled 2x across and 4x down.
                g.DrawImage(mImage, this.ClientRectangle,
                            0, 0,
                            mImage.Width, mImage.Height,
                            GraphicsUnit.Pixel
                           );
            }

        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Runs after the base call so Width and Height already hold the new size.
            this.ResizeImage();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.mScaledImage != null)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // Drawn at the origin without scaling because the cache already matches the
                // control size.
                e.Graphics.DrawImage(this.mScaledImage, 0, 0);
            }
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #endregion
        
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
        }
               
    }
}

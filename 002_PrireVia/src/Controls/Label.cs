/*
 * A WinForms label that draws its text in a skin-supplied font and colour and can scroll an
 * over-long single line back and forth as a ticker. CalcTextSize rebuilds the font and the text
 * rectangle whenever the text, font style, ticker or size changes. When the ticker is on, a timer
 * shifts that rectangle sideways and repaints. OnPaint draws the text into the rectangle, so the
 * timer and the paint code share mTextBounds. A right click posts a long-message request for the
 * label.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


namespace Controls
{
    public class Label : MelmeZo.Controls.Label
    {
        // Fields

        private IContainer components = null;
        /// <summary>
        /// Created here and only started by a positive Ticker value; its Tick moves the text.
        /// </summary>
        private System.Windows.Forms.Timer mTickerTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Where the text is drawn: the whole client area, or in ticker mode the measured text size
        /// whose X the timer changes.
        /// </summary>
        private RectangleF mTextBounds = new RectangleF();
        /// <summary>
        /// Pixels moved per scroll step; negative moves the text left, and the sign flips at each
        /// end.
        /// </summary>
        private int miScroll = -5;
        /// <summary>
        /// Applied on top of the skin font by CalcTextSize.
        /// </summary>
        private FontStyle mFontStyle = FontStyle.Regular;
        /// <summary>
        /// The font actually used for drawing; the Font property is not used for it.
        /// </summary>
        private Font mFont;
        /// <summary>
        /// Ticks still to wait before the next scroll step; see mTickerTimer_Tick.
        /// </summary>
        private int miPause = 0;

        // Constructor
       
        public Label()
        {
            this.InitializeComponent();
            // Not selectable and no tab stop, so the label never takes focus.
            this.SetStyle(ControlStyles.Selectable, false);
            this.TabStop = false;
            // Double buffering keeps the repaint on every timer tick from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.mTickerTimer.Tick += new EventHandler(this.mTickerTimer_Tick);
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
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
        }


        private void CalcTextSize()
        {
            // A zero-sized control is skipped; the font and bounds keep their previous values
            // until a later resize.
            if ((base.ClientRectangle.Height > 0) && (base.ClientRectangle.Width > 0))
            {
                Rectangle clientRectangle = base.ClientRectangle;
                // The skin font is scaled to a single line: full client width, but only LineHeight
                // pixels high.
                clientRectangle.Height = this.LineHeight;
                this.mFont = MelmeZo.Skin.Current.ScaledFont(MelmeZo.Skin.FontStyle.Normal, clientRectangle);
                // Regular, the default, keeps the skin font's own style.
                if (this.mFontStyle != FontStyle.Regular)
                    this.mFont = new Font(this.mFont, this.mFontStyle);
                if (this.mfMultiline || (this.miTicker <= 0) || (MelmeZo.Skin.Current == null))
                {
                    // No scrolling, so the text uses the whole client area and is aligned and
                    // wrapped or trimmed by OnPaint.
                    this.mTextBounds = base.ClientRectangle;
                }
                else
                {
                    // In ticker mode the rectangle takes the real text size so the timer can tell
                    // whether it is wider than the control, and X is reset to the left edge.
                    using (Graphics graphics = Graphics.FromHwnd(base.Handle))
                        this.mTextBounds.Size = graphics.MeasureString(this.Text, this.mFont);
                    this.mTextBounds.X = 0f;
                }
            }
        }


        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A right click posts LONG_MESSAGE with this label as the source.
                MelmeZo.Message.PostMessage(this, MelmeZo.Message.MESSAGES.LONG_MESSAGE);
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Keeps the designer from writing Font, since drawing uses the skin font in mFont.
        /// </summary>
        public bool ShouldSerializeFont()
        {
            return false;
        }

        // Components

        [Category("MelmeZo"), DefaultValue(typeof(FontStyle), "Regular")]
        public FontStyle FontStyle
        {
            get
            {
                return this.mFontStyle;
            }
            set
            {
                this.mFontStyle = value;
                this.CalcTextSize();
            }
        }

        [Category("MelmeZo"), DefaultValue(false)]
        public override int Ticker
        {
            get
            {
                return base.Ticker;
            }

            set
            {
                // The timer interval comes from miTicker, read after base.Ticker has been set; a
                // positive value starts or restarts scrolling.
                if (value > 0)
                {
                    if (this.mTickerTimer == null)
                    {
                        this.mTickerTimer = new Timer();
                    }
                    base.Ticker = value;
                    this.mTickerTimer.Interval = this.miTicker;
                    this.mTickerTimer.Start();

                }
                else if (this.mTickerTimer != null)
                {
                    // Zero or a negative value stores 0 and stops the timer; mTextBounds is then
                    // reset to the client area by CalcTextSize.
                    base.Ticker = 0;
                    this.mTickerTimer.Stop();
                }
                // The text bounds depend on whether the ticker runs.
                this.CalcTextSize();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            StringFormat format = new StringFormat();
            // Maps the nine ContentAlignment values to horizontal Alignment and vertical
            // LineAlignment.
            switch (this.TextAlign)
            {
                case ContentAlignment.BottomCenter:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.BottomLeft:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.BottomRight:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.MiddleCenter:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.MiddleLeft:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.MiddleRight:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.TopCenter:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.TopLeft:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.TopRight:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Near;
                    break;
            }
            if (this.Multiline)
            {
                format.Trimming = StringTrimming.None;
            }
            else
            {
                format.FormatFlags = StringFormatFlags.NoWrap;
                // While the ticker runs the text is neither wrapped nor trimmed, so it can extend
                // past the control and scroll; otherwise an over-long line is cut with an
                // ellipsis.
                if (this.mTickerTimer.Enabled)
                    format.Trimming = StringTrimming.None;
                else format.Trimming = StringTrimming.EllipsisPath;
            }
            // Inside a Dialog form the text uses the skin's Highlight colour, elsewhere its Text
            // colour.
            using (SolidBrush brush = new SolidBrush(MelmeZo.Skin.Current.Color[this.ParentForm is MelmeZo.Forms.Dialog ? MelmeZo.Skin.ColorTyp.Highlight : MelmeZo.Skin.ColorTyp.Text]))
                e.Graphics.DrawString(this.Text, this.mFont, brush, this.mTextBounds, format);
            format.Dispose();

            if (this.DesignMode)
            {
                // A gray border shows the label's extent in the designer.
                e.Graphics.DrawRectangle(Pens.Gray, base.ClientRectangle);
            }
        }

        // Events

        private void mTickerTimer_Tick(object sender, EventArgs e)
        {
            // Text that fits is never moved, but the label is still repainted.
            if (this.mTextBounds.Width >= base.ClientRectangle.Width)
            {
                // The post-decrement means a pause of 0 skips one tick, so the text moves every
                // second tick, and a pause of 50 skips 51 ticks at each end.
                if (this.miPause-- < 0)
                {
                    this.mTextBounds.X += this.miScroll;
                    // Example: text 300 wide in a 200-wide label starts at X 0 and steps by -5; at
                    // X -105 its right edge is 195, so the direction turns; moving back, it turns
                    // again at X 5.
                    if ((this.mTextBounds.Left > base.ClientRectangle.Left) || (this.mTextBounds.Right < base.ClientRectangle.Right))
                    {
                        this.miScroll *= -1;
                        this.miPause = 50;
                    }
                    else this.miPause = 0;
                }
            }
            base.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.CalcTextSize();
        }

        [Obsolete("Unused!")]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this.CalcTextSize();
            }
        }
    }

}

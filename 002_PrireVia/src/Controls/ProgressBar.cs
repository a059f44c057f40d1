/*
 * Draws a progress bar entirely by hand with the current skin's colors: a frame whose thickness
 * follows the control's height, a fill proportional to Value over Maximum, and optional aligned
 * text on top. The constructor turns off focus and turns on user painting, so OnPaint alone
 * produces the control's look. Fill and text use different skin color entries when the parent form
 * is a MelmeZo.Forms.Dialog.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using MelmeZo;
using MelmeZo.Controls;

namespace Controls 
{
    public partial class ProgressBar : MelmeZo.Controls.ProgressBar
    {
        public ProgressBar()
        {
            InitializeComponent();

            // The bar never takes focus or a tab stop. With UserPaint and double buffering,
            // OnPaint draws every pixel off-screen before showing it, which avoids flicker.
            this.SetStyle(ControlStyles.Selectable, false);
            this.TabStop = false;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Text is drawn over the frame and fill, only when there is room for it and it is not
        /// empty; the frame and fill are drawn regardless.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The frame is 20% of the height, clamped to 1..3 px. For example, height 20 gives 4,
            // which is capped at 3, and height 4 gives 0, which is raised to 1.
            int lineWidth = (int)(this.Height * 0.2);
            if (lineWidth <= 0)
                lineWidth = 1;
            if (lineWidth > 3)
                lineWidth = 3;

            using (Pen pen = new Pen(Skin.Current.ForeColor, lineWidth))
                e.Graphics.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);

            // When Maximum is 0 or less the fill is skipped and only the frame shows.
            if (this.Maximum > 0)
            {
                // The fraction is capped at 1, so a Value above Maximum draws a full bar and
                // nothing past it.
                float percentage = Convert.ToSingle(this.Value) / Convert.ToSingle(this.Maximum);
                if (percentage > 1.0f)
                {
                    percentage = 1.0f;
                }

                // The fill starts just inside the frame at lineWidth+1 and spans the inner width
                // times the fraction. For example, Width 220, lineWidth 3 and Value/Maximum 0.5
                // give (220-8)*0.5 = 106 px.
                using (SolidBrush brush = new SolidBrush(Skin.Current.Color[ParentForm is MelmeZo.Forms.Dialog ? MelmeZo.Skin.ColorTyp.Hightlight : MelmeZo.Skin.ColorTyp.Middle]))
                    e.Graphics.FillRectangle(brush,
                        lineWidth + 1, lineWidth + 1,
                        Convert.ToInt32((this.Width - ((2 * lineWidth + 2))) * percentage), this.Height - 2 * lineWidth - 2);
            }

            // Having room means both sides are over 10 px.
            if (this.Width > 10 && this.Height > 10 && this.Text.Length > 0)
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                StringFormat format = new StringFormat();

                // Maps each of the nine ContentAlignment values to a horizontal Alignment and a
                // vertical LineAlignment. Any other value leaves the StringFormat defaults.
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
                    default:
                        break;
                }

                // The font height is 70% of the control height, so a 20-px bar gets 14. Text is
                // laid out in the whole client rectangle, so alignment is relative to the control,
                // not to the fill.
                using (SolidBrush brush = new SolidBrush(Skin.Current.Color[ParentForm is MelmeZo.Forms.Dialog ? MelmeZo.Skin.ColorTyp.High : MelmeZo.Skin.ColorTyp.Normal]))
                    e.Graphics.DrawString(this.Text, Skin.Current.ScaledFont(MelmeZo.Skin.FontStyle.Normal, Convert.ToInt32(this.Height * 0.7)),
                        brush, this.ClientRectangle, format);
                format.Dispose();
            }


            // In the designer a gray outline keeps the control visible even when it is empty.
            if (DesignMode)
            {
                e.Graphics.DrawRectangle(Pens.Gray, this.ClientRectangle);
            }

        }

    }
}

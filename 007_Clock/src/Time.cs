/*
 * A control that paints the current time as a short time string, read at paint time, with the
 * skin's text color and a size-scaled font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelmeZo.Forms;
using MelmeZo.Interfaces;

namespace Clock {
    public class Time : MelmeZo.Forms.Component, NoMainRegion, SpecialRegion {
        private ReDrawTimer mTimer = null;
        public Time() {
            // Holds a ReDrawTimer built with this control and 200; unlike Date, no padding is set.
            mTimer = new ReDrawTimer(this, 200);
        }

        protected override void OnPaint(PaintEventArgs e) {
            StringFormat format = new StringFormat();
            format.LineAlignment = this.AlignmentVertical;
            format.Alignment = this.AlignmentHorizontal;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            Rectangle myClient = this.ClientRectangle;
            // Shrinks the height by 8 pixels in total only for choosing the font size; the text is
            // drawn into the full client rectangle.
            myClient.Inflate(0, -4);
            using (SolidBrush brush = new SolidBrush(MelmeZo.Skin.Current.Color[MelmeZo.Skin.ColorTyp.Text]))
                e.Graphics.DrawString(DateTime.Now.ToShortTimeString(), MelmeZo.Skin.Current.ScaledFont(MelmeZo.Skin.FontStyle.Normal, myClient), brush, this.ClientRectangle, format);
        }
    }
}

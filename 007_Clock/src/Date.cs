/*
 * A control that paints today's date, read at paint time, in the skin's text color with a font
 * scaled to its size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelmeZo.Forms;
using MelmeZo.Interfaces;

namespace Clock {
    public class Date : MelmeZo.Forms.Component, NoMainRegion, SpecialRegion {
        private ReDrawTimer mTimer = null;
        public Date() {
            this.Padding = new Padding(5);
            // Holds a ReDrawTimer built with this control and 200.
            mTimer = new ReDrawTimer(this, 200);
        }

        protected override void OnPaint(PaintEventArgs e) {
            StringFormat format = new StringFormat();
            format.LineAlignment = this.AlignmentVertical;
            format.Alignment = this.AlignmentHorizontal;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            Rectangle myClient = this.ClientRectangle;
            // The height shrinks by 4 pixels at top and bottom only for sizing the font: a 100x40
            // client gets a font for 100x32, while the text is still laid out in the full
            // rectangle.
            myClient.Inflate(0, -4);
            using (SolidBrush brush = new SolidBrush(MelmeZo.Skin.Current.Color[MelmeZo.Skin.ColorTyp.Text]))
                e.Graphics.DrawString(DateTime.Now.ToShortDateString(), MelmeZo.Skin.Current.ScaledFont(MelmeZo.Skin.FontStyle.Normal, myClient), brush, this.ClientRectangle, format);
        }
    }
}

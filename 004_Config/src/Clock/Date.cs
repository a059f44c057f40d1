/*
 * Paints the current date, read anew at each paint, in the culture's short date format with the
 * skin's form font and text colour.
 */
using System;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;
using MelmeZo.Forms;
using MelmeZo.Interfaces;
using static MelmeZo.Message;
using MelmeZo;

namespace Clock
{
    /// <summary>
    /// Tile showing the current short date, redrawn on the same 200 ms timer.
    /// </summary>
    public class Date : Component, NoMainRegion, SpecialRegion
    {
        private ReDrawTimer mTimer;

        public Date()
        {
            Padding = new Padding(5);
            mTimer = new ReDrawTimer(this, 200);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
			// Text Format
			StringFormat _stringFormat = new StringFormat();
			_stringFormat.LineAlignment = AlignmentVertical;
			_stringFormat.Alignment = AlignmentHorizontal;
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;            	

            Rectangle _rect = this.ClientRectangle;			
			// Only the font size uses this rectangle, shrunk 4 px at top and bottom (a 40 px tall
			// tile gives 32 px); the text is drawn in the full client area.
			_rect.Inflate(0, -4);	
            e.Graphics.DrawString(DateTime.Now.ToShortDateString(), Skin.Current.ScaledFont(Skin.FontStyle.FORM, _rect), new SolidBrush(Skin.Current.Color[Skin.ColorTyp.TEXTCOLOR]), this.ClientRectangle, _stringFormat);
        }
    }
}

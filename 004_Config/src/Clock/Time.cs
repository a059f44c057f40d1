/*
 * Shows the current time as a clock component, using the skin's form font scaled to fit and the
 * skin's text colour. A ReDrawTimer built with this component and 200 triggers the repaints that
 * keep the time current.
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
	public class Time : Component, NoMainRegion, SpecialRegion
	{
		private ReDrawTimer mTimer;

        public Time()
		{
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
			// The font is sized from the client area shrunk by 4 pixels at top and bottom, while
			// the text is drawn centred by the skin's alignment in the full client area.
			_rect.Inflate(0, -4);			
			Font _font = Skin.Current.ScaledFont(Skin.FontStyle.FORM, _rect);
			e.Graphics.DrawString(DateTime.Now.ToShortTimeString(), Skin.Current.ScaledFont(Skin.FontStyle.FORM, _rect), new SolidBrush(Skin.Current.Color[Skin.ColorTyp.TEXTCOLOR]), this.ClientRectangle, _stringFormat);
		}
	}
}

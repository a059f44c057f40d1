/*
 * A custom-painted button that tracks mouse hover and keyboard focus and draws a coloured side
 * bar, an outline and text through Language.GetString. Mouse and focus handlers only change the
 * hover state and call Invalidate; OnPaint then reads State and Focused to choose the orange or
 * grey brush. Where the bar and text go depends on where the button sits inside its parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MelmeZo;
using static MelmeZo.Message;
using MelmeZo.Interfaces;

namespace Controls
{

	public partial class Button : MelmeZo.Controls.Button, MelmeZo.Interfaces.Control
	{
		public enum ENUM_STATE
		{
			OVER,
			NORMAL
		}

		/// <summary>
		/// Changed only by the mouse handlers; the State property exposes it read-only and hides it
		/// from the property grid.
		/// </summary>
		ENUM_STATE mState = ENUM_STATE.NORMAL;

		public Button()
		{
			InitializeComponent();
		}

		[System.ComponentModel.Browsable(false)]
		public ENUM_STATE State { get { return mState; } }

		StringFormat sfFar = new StringFormat();
		StringFormat sfNear = new StringFormat();
		StringFormat sfCenter = new StringFormat();

		SolidBrush bshActive = new SolidBrush(Color.FromArgb(255,100,0));
		SolidBrush bshNormal = new SolidBrush(Color.FromArgb(186,184,197));

		/// <summary>
		/// Makes the three StringFormat alignments get set once, on the first paint.
		/// </summary>
		bool fInit = false;

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (mState != ENUM_STATE.NORMAL)
			{
				mState = ENUM_STATE.NORMAL;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
		    base.OnMouseMove(e);
		    // Hovering also takes focus, so the highlight stays after the mouse leaves until
		    // another control gets focus.
		    Focus();
			if(mState != ENUM_STATE.OVER) {
				mState = ENUM_STATE.OVER;
				Invalidate();
		    }
		}

		protected override void OnPaint(PaintEventArgs e) {
			Brush b = bshNormal;

			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			if (!fInit)
			{
				fInit = true;

				sfFar.Alignment = StringAlignment.Far;
				sfFar.LineAlignment = StringAlignment.Center;

				sfNear.Alignment = StringAlignment.Near;
				sfNear.LineAlignment = StringAlignment.Center;

				sfCenter.Alignment = StringAlignment.Center;
				sfCenter.LineAlignment = StringAlignment.Center;

			}

			if ( State == ENUM_STATE.OVER || this.Focused ) {
				Pen p = new Pen(Color.FromArgb(255,100,0),4);
				b = bshActive;

				// Outline inset depends on position: at X 0 it starts 18 px in, flush with the
				// parent's right edge it ends 18 px short, otherwise it starts 10 px in.
				if(Location.X == 0)
				{
					e.Graphics.DrawRectangle(p, 18, 0, ClientSize.Width - 18, ClientSize.Height);
				}
				else if (Location.X + Size.Width == Parent.ClientSize.Width)
				{
					e.Graphics.DrawRectangle(p, 0, 0, ClientSize.Width - 18, ClientSize.Height);
				}
				else
				{
					e.Graphics.DrawRectangle(p, 10, 0, ClientSize.Width - 20, ClientSize.Height);
				}
				p.Dispose();
			}

			// The font is taken again from the current skin on every paint.
			Font = Skin.Current.Font[Skin.FontStyle.IXVIVAN_Font];
			// Near the left padding there is a 20 px bar on the left with left-aligned text, near
			// the right padding a bar on the right with right-aligned text, otherwise 10 px bars
			// on both sides with centred text.
			if ( Location.X <= Parent.Padding.Left)
			{
				e.Graphics.FillRectangle(b, 0, 0, 20, Height);
				e.Graphics.DrawString(Language.GetString(Text), Font, b, new RectangleF(20, 0, ClientSize.Width - 20, ClientSize.Height), sfNear);
			}
			else if (Location.X + Size.Width >= Parent.ClientSize.Width - Parent.Padding.Right)
			{
				e.Graphics.FillRectangle(b, Width - 20, 0, 20, Height);
				e.Graphics.DrawString(Language.GetString(Text), Font, b, new RectangleF(0, 0, ClientSize.Width - 20, ClientSize.Height), sfFar);
			}
			else
			{
				e.Graphics.FillRectangle(b, Width - 10, 0, 10, Height);
				e.Graphics.FillRectangle(b, 0, 0, 10, Height);
				e.Graphics.DrawString(Language.GetString(Text), Font, b, new RectangleF(0, 0, ClientSize.Width - 20, ClientSize.Height), sfCenter);
			}

			if (DesignMode)
			{
				e.Graphics.DrawRectangle(System.Drawing.Pens.Gray, ClientRectangle);
			}
		}

        /// <summary>
        /// Repaint is needed because OnPaint highlights focused buttons.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

		bool MelmeZo.Interfaces.Control.OnMessage(MSG msg)
		{
			return base.OnMessage(msg);
		}
	}
}

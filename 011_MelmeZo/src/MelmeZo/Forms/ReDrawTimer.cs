using System;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// The ReDraw control is a basicly timer, not only to get ticks at the specific interval and also to invalidate a specific MelmeZo.Component .
    /// </summary>
    public class ReDrawTimer:Timer
    {
        private MelmeZo.Forms.Component mComponent;
        /// <summary>
        /// Constructs a new ReDrawTimer instance.
        /// </summary>
        /// <param name="c">The MelmeZo.Component type component which should be invalidated on tick.</param>
        /// <param name="Interval">The interval of the ticks in ms.</param>
        public ReDrawTimer(MelmeZo.Forms.Component c,int Interval)
        {
            // The interval is set before Start so the first tick already uses it.
            this.Interval = Interval;
            mComponent = c;
            this.Start();
        }

        /// <summary>
        /// Raises the Tick event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTick(EventArgs e)
        {
            // Invalidate the MelmeZo Component Region
            base.OnTick(e);
            // The base Tick handlers run first, then the component is invalidated so it repaints
            // on every tick.
            mComponent.Invalidate();
        }
    }
}

/*
 * Shows a modal picker that lists named colors in a large-font list and returns the one the user
 * chooses, or the color passed in when nothing is chosen. ShowDialog builds a fresh instance
 * instead of using the one it is called on. It fills that instance's list, sizes it from
 * MelmeZo.Runtime.Form.Bounds, preselects the incoming color by name and runs it modally. A click
 * on the list and a KNOB_PRESSED message both set DialogResult.OK and close the form, after which
 * ShowDialog reads the selected item's Color. The constructor must run InitializeComponent before
 * it wires the click handler, because lstContext is created there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PrireVia
{
    public partial class ColorDialog : MelmeZo.Forms.ColorDialog
    {
        public ColorDialog()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            // These three styles work as a set: OptimizedDoubleBuffer only takes effect when the
            // control paints itself and does all painting in WM_PAINT. Dropping UserPaint or
            // AllPaintingInWmPaint turns the double buffering off.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            // This has to come after InitializeComponent, because lstContext is null before it and
            // the line would throw. Every instance wires its own handler, so the instance
            // ShowDialog creates closes itself when clicked.
            this.lstContext.Click += new EventHandler(lstContext_Click);
        }

        /// <summary>
        /// Orders any two objects by their ToString text using string.CompareTo, which compares
        /// culture-aware under the current culture. For example, an item showing "Gray" sorts
        /// before one showing "Green" because 'a' comes before 'e'.
        /// </summary>
        class ColorComparer : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                // ToString is called on both arguments before comparing, so a null in either
                // position throws NullReferenceException.
                return x.ToString().CompareTo(y.ToString());
            }
        }

        /// <summary>
        /// Value is both the color to preselect and the result when the user does not confirm a
        /// row. All the work happens on Dlg, so the list and bounds of the instance this is called
        /// on stay untouched.
        /// </summary>
        public override Color ShowDialog(Color Value)
        {
            // A new dialog is built on each call, so the items below never pile up across calls.
            ColorDialog Dlg = new ColorDialog();

            // Each item pairs a display name with a #RRGGBB string, and the 133 items go in
            // grouped by hue, not alphabetically. The hex strings are not unique: Aqua and Cyan
            // share one, as do Magenta and Fuchsia, so only the names tell those pairs apart.
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Black", "#000000"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DimGray", "#696969"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Gray", "#808080"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkGray", "#A9A9A9"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Silver", "#C0C0C0"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightGray", "#D3D3D3"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Gainsboro", "#DCDCDC"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("WhiteSmoke", "#F5F5F5"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("White", "#FFFFFF"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("RosyBrown", "#BC8F8F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("IndianRed", "#CD5C5C"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Brown", "#A52A2A"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Firebrick", "#B22222"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightCoral", "#F08080"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Maroon", "#800000"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkRed", "#8B0000"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Red", "#FF0000"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Snow", "#FFFAFA"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MistyRose", "#FFE4E1"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Salmon", "#FA8072"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Tomato", "#FF6347"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkSalmon", "#E9967A"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Coral", "#FF7F50"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("OrangeRed", "#FF4500"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightSalmon", "#FFA07A"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Sienna", "#A0522D"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SeaShell", "#FFF5EE"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SaddleBrown", "#8B4513"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SandyBrown", "#F4A460"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PeachPuff", "#FFDAB9"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Peru", "#CD853F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Linen", "#FAF0E6"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Bisque", "#FFE4C4"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkOrange", "#FF8C00"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("BurlyWood", "#DEB887"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Tan", "#D2B48C"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("AntiqueWhite", "#FAEBD7"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("NavajoWhite", "#FFDEAD"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("BlanchedAlmond", "#FFEBCD"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PapayaWhip", "#FFEFD5"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Orange", "#FFA500"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Wheat", "#F5DEB3"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("OldLace", "#FDF5E6"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("FloralWhite", "#FFFAF0"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkGoldenrod", "#B8860B"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Cornsilk", "#FFF8DC"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Gold", "#FFD700"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Khaki", "#F0E68C"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LemonChiffon", "#FFFACD"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PaleGoldenrod", "#EEE8AA"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkKhaki", "#BDB76B"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Beige", "#F5F5DC"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Olive", "#808000"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Yellow", "#FFFF00"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightYellow", "#FFFFE0"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Ivory", "#FFFFF0"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("OliveDrab", "#6B8E23"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("YellowGreen", "#9ACD32"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkOliveGreen", "#556B2F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("GreenYellow", "#ADFF2F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Chartreuse", "#7FFF00"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkSeaGreen", "#8FBC8F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("ForestGreen", "#228B22"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LimeGreen", "#32CD32"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PaleGreen", "#98FB98"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkGreen", "#006400"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Green", "#008000"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Lime", "#00FF00"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Honeydew", "#F0FFF0"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SeaGreen", "#2E8B57"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumSeaGreen", "#3CB371"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SpringGreen", "#00FF7F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MintCream", "#F5FFFA"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumSpringGreen", "#00FA9A"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumAquaMarine", "#66CDAA"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Turquoise", "#40E0D0"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightSeaGreen", "#20B2AA"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumTurquoise", "#48D1CC"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkSlateGray", "#2F4F4F"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PaleTurquoise", "#AFEEEE"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Teal", "#008080"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkCyan", "#008B8B"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Aqua", "#00FFFF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Cyan", "#00FFFF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightCyan", "#E0FFFF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Azure", "#F0FFFF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkTurquoise", "#00CED1"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("CadetBlue", "#5F9EA0"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PowderBlue", "#B0E0E6"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightBlue", "#ADD8E6"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DeepSkyBlue", "#00BFFF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SkyBlue", "#87CEEB"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightSkyBlue", "#87CEFA"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SteelBlue", "#4682B4"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("AliceBlue", "#F0F8FF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DodgerBlue", "#1E90FF"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SlateGray", "#708090"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightSlateGray", "#778899"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightSteelBlue", "#B0C4DE"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("CornflowerBlue", "#6495ED"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("RoyalBlue", "#4169E1"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MidnightBlue", "#191970"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Lavender", "#E6E6FA"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Navy", "#000080"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkBlue", "#00008B"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumBlue", "#0000CD"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Blue", "#0000FF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("GhostWhite", "#F8F8FF"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("SlateBlue", "#6A5ACD"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkSlateBlue", "#483D8B"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumSlateBlue", "#7B68EE"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumPurple", "#9370DB"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("BlueViolet", "#8A2BE2"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Indigo", "#4B0082"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkOrchid", "#9932CC"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkViolet", "#9400D3"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumOrchid", "#BA55D3"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Thistle", "#D8BFD8"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Plum", "#DDA0DD"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Violet", "#EE82EE"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Purple", "#800080"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DarkMagenta", "#8B008B"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Magenta", "#FF00FF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Fuchsia", "#FF00FF"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Orchid", "#DA70D6"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("MediumVioletRed", "#C71585"));

            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("DeepPink", "#FF1493"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("HotPink", "#FF69B4"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LavenderBlush", "#FFF0F5"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("PaleVioletRed", "#DB7093"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Crimson", "#DC143C"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("Pink", "#FFC0CB"));
            Dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ColorListItem("LightPink", "#FFB6C1"));

            // Redraws the list once after the whole batch of adds instead of once per item.
            Dlg.lstContext.Refresh();
            // StartPosition stays Manual while Bounds is assigned and is switched to CenterParent
            // only afterward, just before the form is shown.
            Dlg.StartPosition = FormStartPosition.Manual;
            // The dialog takes the main runtime form's bounds less a 20-pixel border, because
            // Inflate(-20, -20) moves each edge 20 pixels inward. For example, bounds of (0, 0,
            // 480, 272) become (20, 20, 440, 232). A form 40 pixels wide or narrower would give a
            // width of zero or less.
            Rectangle r = MelmeZo.Runtime.Form.Bounds;
            r.Inflate(-20, -20);
            Dlg.Bounds = r;
            Dlg.StartPosition = FormStartPosition.CenterParent;
            // For a known color such as Color.Red, Value.Name is "Red", spelled the same as that
            // item's first argument. For a color built from raw ARGB values it is a hex string
            // such as "ffff0000", which differs from every label added above.
            Dlg.lstContext.Select(Value.Name);

            // Both a list click and a knob press close with OK, so any other close path falls
            // through to returning the old value, as does a knob press with no row selected.
            using (Dlg)
                if (Dlg.ShowDialog() == DialogResult.OK && Dlg.lstContext.SelectedItem != null)
                {
                    // The cast holds because every item added above is a ColorListItem. Returning
                    // from inside the using block still disposes Dlg.
                    return ((MelmeZo.Controls.ListBox.ColorListItem)Dlg.lstContext.SelectedItem).Color;
                }
            // This is reached on any result other than OK, and on OK with no row selected. The
            // using block has already disposed Dlg by this point.
            return Value;
        }

        /// <summary>
        /// Setting DialogResult before Close is what lets ShowDialog's OK check pass. Close alone
        /// on a modal form reports Cancel, so ShowDialog would hand back the original color.
        /// </summary>
        private void lstContext_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// A knob press confirms the highlighted row exactly as a list click does. The message is
        /// still passed to the base class afterward, and the base's return value comes back
        /// unchanged, so the base sees every message, the knob press included.
        /// </summary>
        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            // Every other message skips the closing branch and goes straight to the base handler.
            if (msg.Msg == MelmeZo.Message.MESSAGES.KNOB_PRESSED)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            return base.OnMessage(msg);
        }
    }
}

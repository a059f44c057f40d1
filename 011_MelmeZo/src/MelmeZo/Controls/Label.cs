/*
 * A label-like control that cannot take focus, stores multiline, line height, ticker and alignment
 * settings, and returns its text through Language.GetString on each read. A right click posts
 * USER_RIGHT_CLICK through Message.PostMessage. Setting Text or TextAlign invalidates the control
 * so it repaints, while the other setters only store values.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;


namespace MelmeZo.Controls {
    public class Label : UserControl {
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose(bool disposing) {
            try {
                // The null check covers components, which starts as null.
                if (disposing && components != null) {
                    components.Dispose();
                }
            } finally {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent() {
        }

        private IContainer components = null;

        public bool mfMultiline = false;
        public int miTicker = 0;
        public int miLineHeight = 0;

        public Label() {
            InitializeComponent();
            // Turning off Selectable keeps the control from receiving focus.
            SetStyle(ControlStyles.Selectable, false);
        }

        [Category("MelmeZo"), DefaultValue(false)]
        public virtual bool Multiline {
            get { return mfMultiline; }
            set { mfMultiline = value; }    
        }

        [Category("MelmeZo")]
        public virtual int LineHeight {
            // Zero means unset, so the getter falls back to the current client height: a control
            // 20 pixels tall reports 20 until a nonzero value is set.
            get { if (miLineHeight == 0) return this.ClientSize.Height; else return miLineHeight; }
            set { miLineHeight = value; }
        }

        /// <summary>
        /// The designer writes LineHeight only when a nonzero value is stored, so the client-height
        /// fallback is never persisted.
        /// </summary>
        public bool ShouldSerializeLineHeight() {
            return miLineHeight != 0;
        }

        [Category("MelmeZo"), DefaultValue(0)]
        public virtual int Ticker {
            get { return miTicker; }
            set { miTicker = value; }
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                // The message is posted before the base handler runs, so MouseClick subscribers
                // are called after it.
                Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK);
            }
            base.OnMouseClick(e);
        }

        [
            Category("MelmeZo"),
            Browsable(true),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
            EditorBrowsable(EditorBrowsableState.Always)
        ]
        public override string Text {
            // base.Text keeps the raw assigned value, and the lookup runs again on every read.
            get { return Language.GetString(base.Text); }
            set {
                base.Text = value;
                Invalidate();
            }
        }

        /// <summary>
        /// This initial value matches the DefaultValue attribute, so the designer omits it when
        /// unchanged.
        /// </summary>
        private ContentAlignment mTextAlign = ContentAlignment.MiddleLeft;

        [Category("MelmeZo"), DefaultValue(typeof(ContentAlignment), "MiddleLeft")]
        public virtual ContentAlignment TextAlign {
            get { return mTextAlign; }
            set { mTextAlign = value; Invalidate(); }
        }
    }
}

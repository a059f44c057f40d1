/*
 * A WinForms user control that serves as a base class: it scales its background picture to its own
 * size and paints it, and it turns clicks and the Escape key into posted messages. It handles two
 * messages. A right click closes a focused control that has no children, and a state query
 * registers the tray icon again. Close saves the configuration when it has entries, removes the
 * tray state, passes the focus on and disposes the control. OnLoaded registers the tray icon and
 * moves the focus into the control. Subclasses extend OnMessage, Save, Close and the configuration
 * hooks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.IO;
using MelmeZo.Config;
using MelmeZo.Interfaces;

namespace MelmeZo.Forms {
    public class Component : UserControl, MelmeZo.Interfaces.Control {
        public Component() {
            // Being selectable lets the control hold focus, which the Focused check in OnMessage
            // and the Escape handling in IsInputKey rely on.
            this.SetStyle(ControlStyles.Selectable, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
            this.BackgroundImageLayout = ImageLayout.None;
        }

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing) {
            try
            {
                if (disposing && components != null)
                { components.Dispose(); }
            }
            finally { base.Dispose(disposing); }
        }

        [DebuggerStepThrough()]
        private void InitializeComponent() {
            this.SuspendLayout();
            this.BackColor = System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Component";
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(Component_MouseClick);
            this.ResumeLayout(false);
        }

        private IContainer components = null;
        public StringAlignment AlignmentHorizontal = StringAlignment.Center;
        public StringAlignment AlignmentVertical = StringAlignment.Center;

        internal string AssemblyFile = "";
        

        public string AssemblyName {
            // For example, an AssemblyFile of "plugins/x.dll" gives "x" here and "plugins" for
            // ComponentPath.
            get { return Path.GetFileNameWithoutExtension(AssemblyFile); }
        }

        public string ComponentPath {
            get { return Path.GetDirectoryName(AssemblyFile); }
        }

        private bool mIsSpecialRegion = false;
        public bool IsSpecialRegion {
            get { return mIsSpecialRegion; }
            set { mIsSpecialRegion = value; }
        }

        private Image mBackgroundImage;
        private Image mBackgroundImageResized;

        public override Image BackgroundImage {
            // Returning null keeps the base class from drawing the unscaled picture. OnPaint draws
            // the scaled copy instead.
            get { return null; }
            set {
                this.BackgroundImageLayout = ImageLayout.None;
                mBackgroundImage = value;
                // Scales once here, e.g. an 800x480 picture on a 400x240 control becomes 400x240,
                // so painting needs no stretching. The scaled copy it replaces is released.
                Image oldResized = mBackgroundImageResized;
                if (mBackgroundImage != null)
                    mBackgroundImageResized = new Bitmap(mBackgroundImage, this.Size);
                else mBackgroundImageResized = null;
                if (oldResized != null) oldResized.Dispose();
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Assigning the stored original through the setter scales it again to the new size, so
            // the copy always matches the control.
            if (mBackgroundImage != null)
                BackgroundImage = mBackgroundImage;
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (mBackgroundImageResized != null)
                e.Graphics.DrawImage(mBackgroundImageResized, 0, 0);
        }

        public virtual void PostMessage(Message.MESSAGES Msg) {
            Message.PostMessage(this, Msg);
        }

        public virtual void PostMessage(Message.MSG msg) {
            // The sender is overwritten with this control before posting, whatever value it held
            // before.
            msg.Sender = this;
            Message.PostMessage(msg);
        }

        /// <summary>
        /// The base version always returns false. Overrides can handle other messages and then call
        /// this version for the two cases below.
        /// </summary>
        public virtual bool OnMessage(Message.MSG msg) {
            switch (msg.Msg) {
                case Message.MESSAGES.USER_RIGHT_CLICK:
                    // Closing only when the control has no children and holds focus means a
                    // container is not closed by the message.
                    if (this.Controls.Count == 0 && this.Focused)
                        Close();
                    break;
                case Message.MESSAGES.SYSTEM_STATE:
                    // Only get queries are answered, and only when a tray icon has been assigned.
                    if (mTrayIcon != null && msg.State == Message.MSG.STATE.get)
                        Runtime.SetState(this, "TrayIcon", true, mTrayIcon);
                    break;
            }

            return false;
        }

        public void Hide() {
            // After hiding, the focus moves to the next tab stop in the parent, wrapping around,
            // so keyboard input does not stay on the hidden control.
            base.Hide();
            if (this.Parent != null)
                this.Parent.SelectNextControl(this, true, true, true, true);

        }

        public virtual void Close() {
            // Saving comes before Dispose because serialization reads this control's Config.
            Save();
            Runtime.DeleteState(this, "TrayIcon");
            // As in Hide, the focus moves on, so the keys reach the screen shown again.
            if (this.ContainsFocus && this.Parent != null)
                this.Parent.SelectNextControl(this, true, true, true, true);
            base.Dispose();
        }

        public virtual void Save() {
            // An empty Config is not serialized at all.
            if (this.Config.Count > 0)
                Runtime._SerializeComponent(this);
        }
        public virtual void OnLoaded(EventArgs e) {
            if (mTrayIcon != null)
                Runtime.SetState(this, "TrayIcon", true, mTrayIcon);
            // Starting the search from the control itself, forward and into nested controls,
            // selects its first tab-stop child.
            this.SelectNextControl(this, true, true, true, true);
        }

        public virtual void OnConfigChanged(EventArgs e) { }
        public virtual void OnLoadConfig(EventArgs e) { }

        bool mfMessagePreview = false;

        [DefaultValue(false)]
        public bool MessagePreview {
            get { return mfMessagePreview; }
            set { mfMessagePreview = value; }
        }

        protected override bool IsInputKey(Keys keyData) {
            // Escape posts the same message as a right click, so Escape on a focused control
            // without children closes it. The key is still classified by the base class.
            if (keyData == Keys.Escape)
                PostMessage(Message.MESSAGES.USER_RIGHT_CLICK);
            
            return base.IsInputKey(keyData);
        }

        internal bool ShouldSerializeConfiguration() { return mConfigElement.Count > 0; }

        /// <summary>
        /// With Content visibility, the designer writes the entries of the collection rather than
        /// assigning a new collection.
        /// </summary>
        [Category("MelmeZo"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(ElementCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ConfigElementCollection Config
        {
            get { return mConfigElement; }
            set { mConfigElement = value; }
        }


        private ConfigElementCollection mConfigElement = new ConfigElementCollection();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("MelmeZo")]
        public Bitmap TrayIcon {
            get { return mTrayIcon; }
            set { mTrayIcon = value; }
        }
        Bitmap mTrayIcon;

        private void Component_MouseClick(object sender, MouseEventArgs e) {
            // Other mouse buttons post nothing.
            if (e.Button == MouseButtons.Right)
                PostMessage(Message.MESSAGES.USER_RIGHT_CLICK);

            if (e.Button == MouseButtons.Left)
                PostMessage(Message.MESSAGES.USER_CLICK);
        }

    }
}

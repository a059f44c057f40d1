using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using MelmeZo.Forms;
using MelmeZo.Interfaces;
using System.Reflection;
using MelmeZo.Controls;
using MelmeZo.Config;
using System.Drawing;
using System.Drawing.Design;

namespace MelmeZo
{
    /// <summary>
    /// The skin class is the main representation of a skin including the general appearance informations.
    /// This class is also the base class for the DefaultSkin.
    /// </summary>
    public class Skin : System.Windows.Forms.UserControl, System.ComponentModel.ISupportInitialize
    {
        #region SkinInfo

        /// <summary>
        /// The internal skin info representation for storing the Type and the assembly file pair.
        /// </summary>
        private class SkinInfo
        {
            public Type Type;
            public string AssemblyFile;

            /// <summary>
            /// Constructs a new skin info instance.
            /// </summary>
            /// <param name="Type">The object type.</param>
            /// <param name="AssemblyFile">The assembly file path.</param>
            public SkinInfo(Type Type, string AssemblyFile)
            {
                this.Type = Type;
                this.AssemblyFile = AssemblyFile;
            }

            /// <summary>
            /// Gets the directory of the assembly file.
            /// </summary>
            public string AssemblyPath { get { return Path.GetDirectoryName(AssemblyFile); } }
        }
        #endregion

        #region Enum
        /// <summary>
        /// The color type for the use of a forms class.
        /// </summary>
        public enum ColorTyp
        { 
            Foreground,
            Background,
            Highlight,
            DialogForeground,
            DialogBackground,
            DialogHighlight,
            MenuActive,
            Text,
            BACK,
            High,
            Normal,
            Hightlight,
            Middle,
        }
        /// <summary>
        /// The font style typ for the use of a forms class.
        /// </summary>
        public enum FontStyle
        { 
            Default,
            Small,
            RegionDefault,
            RegionSmall,
            ListBox,
            Menu,
            IXVIVAN_Font,
            Normal,
            MenuItemBox,
            SmallBold,
            NormalBold,
            Status,
        }
        /// <summary>
        /// The forms type for the use of a forms class.
        /// </summary>
        public enum FormType
        { 
            Color,
            ContextMenu,
            Font,
            Keyboard,
            MessageBox,
            OpenDir,
            OpenFile,
            StringDictionary,
            StringList,
        }
        #endregion

        #region Fields
        /// <summary>
        /// The skin dictionary of all loaded skins.
        /// </summary>
        private static Dictionary<string, SkinInfo> mSkins = new Dictionary<string, SkinInfo>();

        /// <summary>
        /// The default configured skin (by default: MelmeZo.DefaultSkin).
        /// </summary>
        private static string mtCurrentSkin = "MelmeZo.DefaultSkin";
        /// <summary>
        /// The current loaded skin.
        /// </summary>
        private static Skin mCurrentSkin;

        /// <summary>
        /// The main region of the skin.
        /// </summary>
        protected Skin.Region MainRegion;
        /// <summary>
        /// The source assembly file of the skin.
        /// </summary>
        private string mtAssemblyFile = "";
        /// <summary>
        /// The configuration elements of the skin.
        /// </summary>
        internal ConfigElementCollection mConfigElement = new ConfigElementCollection();
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Constructs a new skin object and initializes the control.
        /// </summary>
        public Skin()
        {
            // Init runs before InitializeComponent so the colour and font dictionaries already
            // exist when designer code or a subclass sets them.
            Init();
            InitializeComponent();
        }

        /// <summary>
        /// Unused! (Gets or sets the default foreground color of the control.)
        /// </summary>
        [Obsolete("Unused!")]
        public override System.Drawing.Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Unused! (Gets or sets the background color of the control.)
        /// </summary>
        [Obsolete("Unused!")]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// The source assembly file of the skin.
        /// </summary>
        public string AssemblyFile
        {
            get { return mtAssemblyFile; }
            set { mtAssemblyFile = value; }
        }
        /// <summary>
        /// The default background image.
        /// </summary>
        private Image mDefaultBackgroundImage = null;
        /// <summary>
        /// The custom background image.
        /// </summary>
        private Image mBackgroundImage = null;

        /// <summary>
        /// Gets the directory of the source assembly file.
        /// </summary>
        /// <returns>The path of the source directory.</returns>
        public string GetComponentDirectory()
        {
            if (AssemblyFile.Length > 0)
                return Path.GetDirectoryName(AssemblyFile);
            else
                return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// The background image of the skin.
        /// </summary>
        [System.ComponentModel.Category("MelmeZo")]
        public override System.Drawing.Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage ;
            }
            set
            {
                // The first image ever assigned becomes the default; later assignments count as
                // custom only when they differ from it.
                if (mDefaultBackgroundImage == null)
                {
                    mDefaultBackgroundImage = value;
                }
                // Null or the default image both restore the default and clear the custom image,
                // so only a real custom image is stored under the "_STD_BGIMAGE_" key on close.
                if ((value == null) || (value == mDefaultBackgroundImage))
                {
                    base.BackgroundImage = mDefaultBackgroundImage;
                    mBackgroundImage = null;
                }
                else
                { 
                    base.BackgroundImage  = value;
                    mBackgroundImage = value;
                }
                // Layout is forced to Stretch on every assignment, whatever the caller set before.
                base.BackgroundImageLayout = ImageLayout.Stretch;
            }
        }
        /// <summary>
        /// Checks if the current instance of the control should serialize the background image.
        /// </summary>
        /// <returns></returns>
        public new bool ShouldSerializeBackgroundImage()
        {
            // The designer writes the background only when it differs from the first image
            // assigned.
            return (base.BackgroundImage != mDefaultBackgroundImage);
        }


        /// <summary>
        /// A dictionary for all colors which are used in MelmeZo.
        /// </summary>
        private Dictionary<ColorTyp, Color> mColors = new Dictionary<ColorTyp, Color>();
        /// <summary>
        /// A dictionary for all fonts which are used in MelmeZo.
        /// </summary>
        private Dictionary<FontStyle, System.Drawing.Font> mFonts = new Dictionary<FontStyle, Font>();

        /// <summary>
        /// Initializes the skin object.
        /// </summary>
        protected virtual void Init()
        {
            // Set Default colors
            Color = new Dictionary<ColorTyp, Color>();
            // Every ColorTyp starts as LightGray, so lookups never miss a key; the lines below
            // then override single entries.
            foreach (string key in Enum.GetNames(typeof(ColorTyp)))
                Color[(ColorTyp)Enum.Parse(typeof(ColorTyp), key)] = System.Drawing.Color.LightGray;
            Color[ColorTyp.Highlight] = System.Drawing.Color.OrangeRed;
            Color[ColorTyp.DialogHighlight] = System.Drawing.Color.OrangeRed;
            Color[ColorTyp.DialogBackground] = System.Drawing.Color.RoyalBlue;
            Color[ColorTyp.MenuActive] = System.Drawing.Color.OrangeRed;
            Color[ColorTyp.Text] = System.Drawing.Color.Black;
            Color[ColorTyp.BACK] = System.Drawing.Color.DimGray;
            Color[ColorTyp.High] = System.Drawing.Color.OrangeRed;
            Color[ColorTyp.Normal] = System.Drawing.Color.Black;
            Color[ColorTyp.Hightlight] = System.Drawing.Color.OrangeRed;
            Color[ColorTyp.Middle] = System.Drawing.Color.Gray;

            //Set Default fonts
            Font = new Dictionary<FontStyle, Font>();
            // Styles whose name contains "Small" (Small, RegionSmall) get 28 pt, all others 35 pt,
            // both Arial Bold.
            foreach (string key in Enum.GetNames(typeof(FontStyle)))
            {
                FontStyle style = (FontStyle)Enum.Parse(typeof(FontStyle), key);
                if (key.Contains("Small"))
                    Font[style] = new Font("Arial", 28, System.Drawing.FontStyle.Bold);
                else
                    Font[style] = new Font("Arial", 35, System.Drawing.FontStyle.Bold);
            }
        }

        /// <summary>
        /// A dictionary for all fonts which are used in MelmeZo.
        /// </summary>
        public virtual Dictionary<FontStyle, Font> Font
        {
            get
            {
                return mFonts;
            }
            set
            {
                mFonts = value;
            }
        }
        /// <summary>
        /// A dictionary for all colors which are used in MelmeZo.
        /// </summary>
        public virtual Dictionary<ColorTyp, Color> Color
        {
            get
            {
                return mColors;
            }
            set
            {
                mColors = value;
            }
        }

        /// <summary>
        /// Scales the typed font to the given bounds of a rectangle.
        /// </summary>
        /// <param name="style">Font style</param>
        /// <param name="bounds">Rect</param>
        /// <returns>The scaled font.</returns>
        [System.ComponentModel.Category("MelmeZo")]
        public Font ScaledFont(FontStyle style, Rectangle bounds)
        {
            return ScaledFont(style, bounds.Height );
        }
        /// <summary>
        /// Scales the typed font to the given bounds of a rectangle.
        /// </summary>
        /// <param name="style">Font style</param>
        /// <param name="height">Height</param>
        /// <returns>The scaled font.</returns>
        [System.ComponentModel.Category("MelmeZo")]
        public Font ScaledFont(FontStyle style, int height)
        {
            // Heights below 6 are raised to 6, so the pixel size passed on below is never less
            // than 1.
            if (height < 6)
                height = 6;
            System.Drawing.Font fnt = Font[style];
            // A 5 pixel margin is kept: for a height of 40, a font taller than 35 pixels is
            // replaced by a 35 pixel font of the same family and style; a font that fits is
            // returned unchanged.
            if (fnt.GetHeight() > height - 5)
                return new System.Drawing.Font(fnt.FontFamily, height - 5, fnt.Style, System.Drawing.GraphicsUnit.Pixel);
            return fnt;
        }

        /// <summary>
        /// Checks if the current instance of the control should serialize the configuration.
        /// </summary>
        /// <returns></returns>
        internal bool ShouldSerializeConfiguration()
        {
            return (mConfigElement.Count > 0);
        }

        /// <summary>
        /// Applies stored config elements to the live skin, dispatching on the key prefix. Colour
        /// and font suffixes must parse as ColorTyp or FontStyle names, otherwise Enum.Parse
        /// throws; region keys unknown to this skin are skipped.
        /// </summary>
        public virtual void OnConfigChanged(EventArgs e)
        {
            foreach (ConfigElementBase cea in Config)
            {
                // The prefixes must match those written by Close, EndInit and Save.
                if (cea.Key.StartsWith("_SKIN_REGION_"))
                {
                    string key = cea.Key.Substring("_SKIN_REGION_".Length);
                    if (Regions.ContainsKey(key))
                    {
                        Regions[key].ComponentName = cea.Value.ToString();
                    }
                }
                else if (cea.Key.StartsWith("_STD_BGIMAGE_"))
                {
                    // The background goes through the BackgroundImage setter, so a null value
                    // falls back to the default image.
                    this.BackgroundImage = ((ImageConfigElement)cea).Value;
                    // The main form is updated too, because it shows the skin background rather
                    // than this control.
                    if (Runtime.Form != null)
                    {
                        Runtime.Form.BackgroundImage = this.BackgroundImage;
                        Runtime.Form.BackgroundImageLayout = this.BackgroundImageLayout;
                    }
                }
                else if (cea.Key.StartsWith("_STD_COLOR_"))
                {
                    Color[(ColorTyp)Enum.Parse(typeof(ColorTyp), cea.Key.Substring("_STD_COLOR_".Length))] = ((ColorConfigElement)cea).Value;
                }
                else if (cea.Key.StartsWith("_STD_FONT_"))
                {
                    Font[(FontStyle)Enum.Parse(typeof(FontStyle), cea.Key.Substring("_STD_FONT_".Length))] = ((FontConfigElement)cea).Value;
                }
            }
        }
        /// <summary>
        /// The configuration element collection of the control.
        /// </summary>
        [System.ComponentModel.Category("MelmeZo")]
        [System.ComponentModel.Editor(typeof(ElementCollectionEditor),typeof(UITypeEditor))]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ConfigElementCollection Config
        {
            get { return mConfigElement; }
            set { mConfigElement = value; }
        }

        /// <summary>
        /// Adds a new config element for a specified font to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current font value.</param>
        /// <param name="setForce">Indicates whether the value nets to be overwritten.</param>
        /// <param name="Edit">Indicates whether the user can edit this value by the configuration web interface.</param>
        private FontConfigElement AddFontConfigElement(string key, string name, Font value, bool SetForce, bool Edit)
        {
            // Returns the existing element when the key is present; otherwise creates one with the
            // given value. Name and Editable are always overwritten, and the value only when
            // SetForce is true.
            FontConfigElement rvalue = new FontConfigElement();
            if (Config.Contains(key))
            {
                rvalue = (FontConfigElement)Config[key];
            }
            else
            {
                rvalue = new FontConfigElement();
                rvalue.Key = key;
                rvalue.Value = value;
                Config.Add(rvalue);
            }
            rvalue.Name = name;
            rvalue.Editable = Edit;
            if (SetForce)
                rvalue.Value = value;
            return rvalue;
        }
        /// <summary>
        /// Adds a new config element for a specified font to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current font value.</param>
        private FontConfigElement AddFontConfigElement(string key, string name, Font value)
        {
            return AddFontConfigElement(key, name, value, false);
        }
        /// <summary>
        /// Adds a new config element for a specified font to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current font value.</param>
        /// <param name="setForce">Indicates whether the value nets to be overwritten.</param>
        private FontConfigElement AddFontConfigElement(string key, string name, Font value, bool SetForce)
        {
            return AddFontConfigElement(key, name, value, SetForce, false);
        }

        /// <summary>
        /// Adds a new config element for a specified string to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current string value.</param>
        /// <param name="SetForce">Indicates whether the value nets to be overwritten.</param>
        /// <param name="Edit">Indicates whether the user can edit this value by the configuration web interface.</param>
        private StringConfigElement AddStringConfigElement(string key, string name, string value, bool SetForce, bool Edit)
        {
            StringConfigElement rvalue = new StringConfigElement();
            if (Config.Contains(key))
            {
                rvalue = (StringConfigElement)Config[key];
            }
            else
            {
                rvalue = new StringConfigElement();
                rvalue.Key = key;
                rvalue.Value = value;
                Config.Add(rvalue);
            }
            rvalue.Name = name;
            rvalue.Editable = Edit;
            if (SetForce)
                rvalue.Value = value;
            return rvalue;
        }
        /// <summary>
        /// Adds a new config element for a specified string to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current string value.</param>
        private StringConfigElement AddStringConfigElement(string key, string name, string value)
        {
            return AddStringConfigElement(key, name, value, false);
        }
        /// <summary>
        /// Adds a new config element for a specified string to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current string value.</param>
        /// <param name="SetForce">Indicates whether the value nets to be overwritten.</param>
        private StringConfigElement AddStringConfigElement(string key, string name, string value, bool SetForce)
        {
            return AddStringConfigElement(key, name, value, SetForce, false);
        }
        /// <summary>
        /// Adds a new config element for a specified color to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current color value.</param>
        /// <param name="SetForce">Indicates whether the value nets to be overwritten.</param>
        /// <param name="Edit">Indicates whether the user can edit this value by the configuration web interface.</param>
        private ColorConfigElement AddColorConfigElement(string key, string name,Color value, bool SetForce, bool Edit)
        {
            ColorConfigElement rvalue = new ColorConfigElement();
            if (Config.Contains(key))
            {
                rvalue = (ColorConfigElement)Config[key];
            }
            else
            {
                rvalue = new ColorConfigElement();
                rvalue.Key = key;
                rvalue.Value = value;
                Config.Add(rvalue);
            }
            rvalue.Name = name;
            rvalue.Editable = Edit;
            if (SetForce)
                rvalue.Value = value;
            return rvalue;
        }

        /// <summary>
        /// Adds a new config element for a specified image to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current image value.</param>
        /// <param name="SetForce">Indicates whether the value nets to be overwritten.</param>
        /// <param name="Edit">Indicates whether the user can edit this value by the configuration web interface.</param>
        private ImageConfigElement AddImageConfigElement(string key, string name, Image value, bool SetForce, bool Edit)
        {
            ImageConfigElement rvalue = new ImageConfigElement();
            if (Config.Contains(key))
            {
                rvalue = (ImageConfigElement)Config[key];
            }
            else
            {
                rvalue = new ImageConfigElement();
                rvalue.Key = key;
                rvalue.Value = value;
                Config.Add(rvalue);
            }
            rvalue.Name = name;
            rvalue.Editable = Edit;
            if (SetForce)
                rvalue.Value = value;
            return rvalue;
        }
        /// <summary>
        /// Adds a new config element for a specified image to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current image value.</param>
        private ImageConfigElement AddImageConfigElement(string key, string name, Image value)
        {
            return AddImageConfigElement(key, name, value, false);
        }
        /// <summary>
        /// Adds a new config element for a specified image to the config collection.
        /// </summary>
        /// <param name="key">The unique reference key to load and save the value.</param>
        /// <param name="name">The displayable name for the value.</param>
        /// <param name="value">The current image value.</param>
        /// <param name="SetForce">Indicates whether the value nets to be overwritten.</param>
        private ImageConfigElement AddImageConfigElement(string key, string name, Image value, bool SetForce)
        {
            return AddImageConfigElement(key, name, value, SetForce, false);
        }

        /// <summary>
        /// Gets a dictionary with all special regions.
        /// </summary>
        public Dictionary<String, Skin.Region> Regions
        {
            get
            {
                // A new dictionary is built from the child Region controls on every read, so
                // callers get a snapshot. Two regions with the same Key make Add throw.
                Dictionary<String, Skin.Region> dic = null;
                if (dic == null)
                {
                    dic = new Dictionary<string, Skin.Region>();
                    foreach (System.Windows.Forms.Control c in Controls)
                    {
                        if (c is Skin.Region)
                        {
                            dic.Add(((Skin.Region)c).Key, ((Skin.Region)c));
                        }
                    }
                }
                return dic;
            }
        }

        /// <summary>
        /// Closes this instance and free its resources.
        /// </summary>
        public virtual void Close()
        {
            // Writes the current state back into Config before serialising. Regions, colours and
            // the image are forced, but fonts are not (SetForce false), so a font already stored
            // keeps its stored value.
            foreach (KeyValuePair<string, Skin.Region > kvp in Regions)
                AddStringConfigElement("_SKIN_REGION_" + kvp.Key, "", kvp.Value.ComponentName, true, false);
            foreach (KeyValuePair<Skin.ColorTyp, Color> kvp in Color)
                AddColorConfigElement("_STD_COLOR_" + kvp.Key.ToString(), kvp.Key.ToString(), kvp.Value, true, true);
            foreach (KeyValuePair<Skin.FontStyle, Font> kvp in Font)
                AddFontConfigElement("_STD_FONT_" + kvp.Key.ToString(), kvp.Key.ToString(), kvp.Value, false, true);
            AddImageConfigElement("_STD_BGIMAGE_", "Background", mBackgroundImage, true, true);
            // Serialising only happens when there are config elements; the skin is disposed either
            // way, so it must not be used after Close.
            if (Config.Count > 0)
                Runtime._SerializeSkin(this);
            this.Dispose();
        }

        /// <summary>
        /// Gets loaded or saved.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnLoaded(EventArgs e)
        {
            OnConfigChanged(e);
        }

        /// <summary>
        /// Puts all colors and fonts in the configuration.
        /// </summary>
        public virtual void Save()
        {
            // Save assumes EndInit or Close already created a "_SKIN_REGION_" element for every
            // region; a region added since then has no entry and the indexer lookup can fail.
            if (Config.Count > 0)
            {
                foreach (KeyValuePair<string, Skin.Region> kvp in Regions)
                {
                    Config["_SKIN_REGION_" + kvp.Key].Value = kvp.Value.ComponentName;
                }
                Runtime._SerializeSkin(this);
            }
        }
        /// <summary>
        /// Occurs as the dialog gets painted by MelmeZo, for the purposes of resizing and rescaling of elements in the form which aren't relayed on resizing.
        /// </summary>
        /// <param name="Dlg">The form which should be repainted.</param>
        /// <param name="e">The paint event</param>
        public virtual void OnPaintDialog(MelmeZo.Forms.Dialog Dlg, PaintEventArgs e)
        {
        }
        /// <summary>
        /// Occurs as the dialog form needs to be rescaled.
        /// </summary>
        /// <param name="Dlg">The form which should be repainted.</param>
        public virtual void UpdateDialog(MelmeZo.Forms.Dialog Dlg)
        {
        }

        /// <summary>
        /// Gets the control type associated with the given control type identifier.
        /// </summary>
        /// <param name="ControlType"></param>
        /// <returns></returns>
        public virtual Type GetControlType(MelmeZo.Controls.ControlType ControlType)
        {
            switch (ControlType)
            {
                case MelmeZo.Controls.ControlType.Label: return typeof(MelmeZo.Controls.Label);
                case MelmeZo.Controls.ControlType.ListBox: return typeof(MelmeZo.Controls.ListBox);
                case MelmeZo.Controls.ControlType.Menu: return typeof(MelmeZo.Controls.Menu);
                case MelmeZo.Controls.ControlType.DirListBox: return typeof(MelmeZo.Controls.DirListBox);
                case MelmeZo.Controls.ControlType.Button: return typeof(MelmeZo.Controls.Button);
                case MelmeZo.Controls.ControlType.ProgressBar: return typeof(MelmeZo.Controls.ProgressBar);
                case MelmeZo.Controls.ControlType.PictureBox: return typeof(MelmeZo.Controls.PictureBox);
                default: return null;
            }
  
        }

        /// <summary>
        /// Gets the control type associated with the given control.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual Type GetControlType(System.Windows.Forms.Control obj)
        {
            // Matches on the simple type name only, so any control class called e.g. "Button" maps
            // to MelmeZo.Controls.Button whatever its namespace.
            switch (obj.GetType().Name)
            {
                case "Label": return GetControlType(MelmeZo.Controls.ControlType.Label);
                case "ListBox": return GetControlType(MelmeZo.Controls.ControlType.ListBox);
                case "Menu": return GetControlType(MelmeZo.Controls.ControlType.Menu);
                case "DirListBox": return GetControlType(MelmeZo.Controls.ControlType.DirListBox);
                case "Button": return GetControlType(MelmeZo.Controls.ControlType.Button);
                case "ProgressBar": return GetControlType(MelmeZo.Controls.ControlType.ProgressBar);
                case "PictureBox": return GetControlType(MelmeZo.Controls.ControlType.PictureBox);
                default: return null;
            }

        }


        /// <summary>
        /// Gets the form type associated with the given form type identifier.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual Type GetFormType(MelmeZo.Forms.FormType obj)
        {
            // Switches on the runtime type name of the FormType value itself, not on the enum
            // member.
            switch (obj.GetType().Name)
            {
                case "ColorDialog": return typeof(MelmeZo.Controls.Label);
                case "ContextMenu": return typeof(MelmeZo.Controls.ListBox);
                case "FontDialog": return typeof(MelmeZo.Controls.Menu);
                case "KeyboardDialog": return typeof(MelmeZo.Controls.DirListBox);
                case "OpenDirDialog": return typeof(MelmeZo.Controls.Button);
                case "MessageBox": return typeof(MelmeZo.Controls.ProgressBar);
                case "OpenFileDialog": return typeof(MelmeZo.Controls.ProgressBar);
                case "StringDictionaryDialog": return typeof(MelmeZo.Controls.ProgressBar);
                case "StringListDialog": return typeof(MelmeZo.Controls.ProgressBar); 
                default: return null;
            }
        }

        /// <summary>
        /// Gets the start component instance type, containing the RegionComponents and defining the StartComponent for MelmeZo.
        /// </summary>
        /// <returns></returns>
        public virtual Type GetStartComponent()
        {
            return null;
        }

        /// <summary>
        /// (for designing only)
        /// </summary>
        public void BeginInit()
        {

        }
        /// <summary>
        /// (for designing only)
        /// </summary>
        public void EndInit()
        {
            // Registers the default config entries without forcing values, so values already
            // loaded from the configuration are kept.
            foreach (KeyValuePair<string, Skin.Region> kvp in Regions)
            {
                AddStringConfigElement("_SKIN_REGION_" + kvp.Key, "", kvp.Value.ComponentName);
            }
            foreach (KeyValuePair<Skin.ColorTyp, Color> kvp in Color)
                AddColorConfigElement("_STD_COLOR_" + kvp.Key.ToString(), kvp.Key.ToString(), kvp.Value, false, true);
            foreach (KeyValuePair<Skin.FontStyle, Font> kvp in Font)
                AddFontConfigElement("_STD_FONT_" + kvp.Key.ToString(), kvp.Key.ToString(), kvp.Value, false, true);
            AddImageConfigElement("_STD_BGIMAGE_", "Background", mBackgroundImage, false, true);
        }



        public static Skin Current
        {
            get
            {
                if (mCurrentSkin == null)
                    Current = GetDefaultSkin();
                return mCurrentSkin;
            }
            set
            {
                Component oldStartComp = null;

                // The new skin loads its stored configuration and applies it before the old skin's
                // start component is closed.
                if (value != null)
                {
                    // Step(1) Load Skin
                    Runtime._DeSerializeSkin(value);
                    // Retrigger OnLoadConfig (Due to the skin config)
                    value.OnLoaded(new EventArgs());
                }
                
                // Step(2) Close old Skin
                if ((mCurrentSkin != null) && (Components.Loaded.ContainsKey(mCurrentSkin.GetStartComponent().FullName)))
                {
                    oldStartComp = Components.Loaded[mCurrentSkin.GetStartComponent().FullName];
                    oldStartComp.Close();
                }
                // Assigning null clears the current skin; the next read of Current then creates
                // the default skin again.
                mCurrentSkin = value;
                
                // Step(3) Redraw
                if ((Runtime.Form != null) && (mCurrentSkin != null))
                {
                    // Step(3.1) Load Skin
                    mtCurrentSkin = mCurrentSkin.GetType().FullName;
                    mCurrentSkin.Bounds = Runtime.Form.ClientRectangle;
                    Runtime.Form.BackgroundImage = value.BackgroundImage;
                    Runtime.Form.BackgroundImageLayout = value.BackgroundImageLayout;
                    Runtime.Form.BackColor = value.BackColor;
                    // The start component must exist before Region.Reload places components around
                    // it.
                    Component startcomp = Components.Load(value.GetStartComponent().FullName, false);
                    startcomp.Focus();
                    Skin.Region.Reload();
                    Runtime.Form.Refresh();
                    Message.PostMessage(Runtime.Form, Message.MESSAGES.SYSTEM_SKIN_CHANGED);
                }
            }
        }
        /// <summary>
        /// Tries the configured skin name first, then every registered skin in dictionary order;
        /// returns null when none can be created.
        /// </summary>
        private static Skin GetDefaultSkin()
        {
            Skin skin;
            if (mSkins.ContainsKey(mtCurrentSkin))
            {
                skin = GetSkin(mtCurrentSkin);
                if (skin != null)
                    return skin;
            }
            foreach (string key in mSkins.Keys)
            {
                skin = GetSkin(key);
                if (skin != null)
                    return skin;
            }
            return null;
        }

        internal static int Count
        {
            get
            {
                return mSkins.Count;
            }
        }

        public static Dictionary<string, Type> GetSkins()
        {
            Dictionary<string, Type> rvalue = new Dictionary<string, Type>();
            foreach (KeyValuePair<string, SkinInfo> kvp in mSkins)
                rvalue.Add(kvp.Key, kvp.Value.Type);
            return rvalue;
        }
        public static void Add(string AssemblyFile, string SkinFullName, Type type)
        {
            // The name is the dictionary key, so registering the same name twice throws.
            mSkins.Add(SkinFullName, new SkinInfo(type, AssemblyFile));
        }
        public static Skin GetSkin(string SkinFullName)
        {
            // Each call creates a new instance and loads its stored configuration; null or unknown
            // names give null.
            if ((SkinFullName == null) || (!mSkins.ContainsKey(SkinFullName)))
            {
                return null;
            }
            else
            {
                SkinInfo info = mSkins[SkinFullName];
                Skin skin = (Skin)Activator.CreateInstance(info.Type);
                skin.AssemblyFile = info.AssemblyFile;
                Runtime._DeSerializeSkin(skin);
                skin.OnLoaded(null);
                return skin;
            }
        }

        public static string CurrentName
        {
            get { return mtCurrentSkin; }
            set { mtCurrentSkin = value; }
        }

        /// <summary>
        /// Removes the skin type from the loaded skins and closes it if it is the current skin.
        /// </summary>
        /// <param name="type">The skin type.</param>
        public static void Unload(Type type)
        {
            if (mSkins.ContainsKey(type.FullName))
            {
                mSkins.Remove(type.FullName);
                if ((mCurrentSkin != null) && (mCurrentSkin.GetType().FullName == type.FullName))
                {
                    mCurrentSkin.Close();
                    mCurrentSkin.Dispose();
                    mCurrentSkin = null;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            this.MainRegion = new Skin.Region();
            this.SuspendLayout();
            // 
            // MainRegion
            // 
            this.MainRegion.AlignmentHorizontal = System.Drawing.StringAlignment.Center;
            this.MainRegion.AlignmentVertical = System.Drawing.StringAlignment.Center;
            this.MainRegion.BackColor = System.Drawing.Color.Transparent;
            this.MainRegion.ComponentName = "";
            this.MainRegion.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MainRegion.Key = "MAIN";
            this.MainRegion.Location = new System.Drawing.Point(0, 0);
            this.MainRegion.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.MainRegion.Name = "MainRegion";
            this.MainRegion.Size = new System.Drawing.Size(800, 600);
            this.MainRegion.TabIndex = 0;
            // 
            // Skin
            // 
            this.Controls.Add(this.MainRegion);
            this.Name = "Skin";
            this.Size = new System.Drawing.Size(800, 600);
            this.ResumeLayout(false);

        }

        #region Regions

        /// <summary>
        /// Loads and positioning all unbounded regions to there components.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public class Region : System.Windows.Forms.UserControl
        {
            /// <summary>
            /// Gets all available components for MelmeZo.
            /// </summary>
            public static Dictionary<string, Type> All
            {
                get
                {
                    return Components.RegionComponents;
                }
            }

            /// <summary>
            /// Update all standard special regions.
            /// (Internal function!)
            /// </summary>
            internal static void FirstInitialize()
            {
                // Default placement only runs when no region has a component yet; one assigned
                // region skips all of it.
                Dictionary<string , Skin.Region> regions = Skin.Current.Regions;
                foreach (KeyValuePair<string, Skin.Region> kvp in regions)
                    if (kvp.Value.ComponentName != "")
                        return;

                bool noupdates = true;
                Dictionary<String, Type> comps = Components.RegionComponents;
                // Each region is filled only when its region key exists and the named component is
                // registered.
                if (comps.Count > 0)
                {
                    if (regions.ContainsKey("Bottom left") && comps.ContainsKey("Clock.Time"))
                    {
                        regions["Bottom left"].ComponentName = "Clock.Time";
                        noupdates = false;
                    }

                    if (regions.ContainsKey("Bottom right") && comps.ContainsKey("Clock.Date"))
                    {
                        regions["Bottom right"].ComponentName = "Clock.Date";
                        noupdates = false;
                    }
                    if (regions.ContainsKey("Top left") && comps.ContainsKey("Traybar.Traybar"))
                    {
                        regions["Top left"].ComponentName = "Traybar.Traybar";
                        noupdates = false;
                    }
                    if (regions.ContainsKey("Top right") && comps.ContainsKey("POI.POI"))
                    {
                        regions["Top right"].ComponentName = "POI.POI";
                        noupdates = false;
                    }

                    // Regions are repositioned only when at least one assignment was made.
                    if (!noupdates)
                        Reload();
                }
            }

            /// <summary>
            /// Repositions all components in they regions.
            /// </summary>
            public static void Reload()
            {
                // "used" holds components that stay in a region; "displaced" holds components just
                // removed from a region, which are closed below.
                List<MelmeZo.Forms.Component> used = new List<Component>();
                List<MelmeZo.Forms.Component> displaced = new List<Component>();

                foreach (KeyValuePair<string, Skin.Region> r in Skin.Current.Regions)
                {
                    Skin.Region reg = r.Value;
                    if ((reg.ComponentName != null) && (reg.ComponentName.Length > 0) && (Components.All.ContainsKey(reg.ComponentName)))
                    {
                        // A new component is fetched when the region is empty, its component was
                        // disposed, or the configured name no longer matches the component's type.
                        if ((reg.Component == null) || (reg.Component.IsDisposed) || (reg.ComponentName != reg.Component.GetType().FullName))
                        {
                            if (reg.Component != null)
                                displaced.Add(reg.Component);
                            MelmeZo.Forms.Component comp = Components.GetComponent(reg.ComponentName) ;
                            comp.Parent = Runtime.Form;
                            comp.SetBounds(reg.Bounds.X,reg.Bounds.Y,reg.Bounds.Width,reg.Bounds.Height);
                            comp.AlignmentHorizontal = reg.AlignmentHorizontal;
                            comp.AlignmentVertical = reg.AlignmentVertical;
                            reg.Component = comp;
                            comp.TabStop = false;
                        
                        } else if (reg.Component != null){
                            Forms.Component comp = reg.Component;
                            comp.SetBounds(reg.Bounds.X, reg.Bounds.Y, reg.Bounds.Width, reg.Bounds.Height);
                            comp.AlignmentHorizontal = reg.AlignmentHorizontal;
                            comp.AlignmentVertical = reg.AlignmentVertical;
                        }
                    }
                    else
                    {
                        // An unknown or empty component name empties the region.
                        if (reg.Component != null)
                            displaced.Add(reg.Component);
                        reg.Component = null;
                    }

                    if (reg.Component != null)
                        used.Add(reg.Component);
                }

                // Loaded components that are in no region are closed when they were displaced;
                // otherwise they fill the "MAIN" region, or the whole client area minus one pixel
                // when they implement FullScreen.
                foreach (KeyValuePair<string, Forms.Component> kvp in Components.Loaded)
                {
                    if (!used.Contains(kvp.Value))
                    {
                        if (displaced.Contains(kvp.Value))
                            kvp.Value.Close();
                        else
                        {
                            if (kvp.Value.GetType().GetInterface(typeof(MelmeZo.Interfaces.FullScreen).FullName) == null)
                            {
                                if (Skin.Current.Regions.ContainsKey("MAIN"))
                                {
                                    Skin.Region r = Skin.Current.Regions["MAIN"];
                                    kvp.Value.SetBounds(r.Left, r.Top, r.Width, r.Height);
                                }
                            }
                            else
                            {
                                Rectangle r = Runtime.Form.ClientRectangle;
                                kvp.Value.SetBounds(r.X, r.Y, r.Width-1, r.Height-1);
                            }
                        }
                    }
                }
            }

            private System.ComponentModel.IContainer components = null;
            private string mtKey = "";
            private string mtComponentName = "";
            private MelmeZo.Forms.Component mComponent = null;
            private StringAlignment mAlignmentHorizontal = StringAlignment.Center;
            private StringAlignment mAlignmentVertical = StringAlignment.Center;

            public Region()
            {
            }

            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

            private void InitializeComponent()
            {
                this.SuspendLayout();
                // 
                // Region
                // 
                this.BackColor = System.Drawing.Color.Transparent;
                this.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
                this.Name = "Region";
                this.Size = new System.Drawing.Size(500, 427);
                this.ResumeLayout(false);

            }

            [System.ComponentModel.Category("MelmeZo")]
            public StringAlignment AlignmentHorizontal
            {
                get
                {
                    return mAlignmentHorizontal;
                }
                set
                {
                    mAlignmentHorizontal = value;
                }
            }
            [System.ComponentModel.Category("MelmeZo")]
            public StringAlignment AlignmentVertical
            {
                get
                {
                    return mAlignmentVertical;
                }
                set
                {
                    mAlignmentVertical = value;
                }
            }
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public string ComponentName
            {
                get { return mtComponentName; }
                set 
                { 
                    mtComponentName = value;
                }
            }
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public MelmeZo.Forms.Component Component
            {
                get { return mComponent; }
                // Assigning a component marks it as a special region and sets ComponentName to its
                // full type name, keeping the name and component in step.
                set 
                {
                    mComponent = value;
                    if (mComponent != null)
                        mComponent.IsSpecialRegion = true;
                    if (value != null)
                        ComponentName = value.GetType().FullName;
                }
            }
            [System.ComponentModel.Category("MelmeZo")]
            public string Key
            {
                get { return mtKey; }
                set { mtKey = value; }
            }

            /// <summary>
            /// Draws the background rect and the region name above it for settings purposes.
            /// </summary>
            /// <param name="e"></param>
            protected override void OnPaint(PaintEventArgs e)
            {

                ImageAttributes ia = new ImageAttributes();
                
                System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix();
                cm.Matrix00 = 1f;
                cm.Matrix11 = 1f;
                cm.Matrix22 = 1f;
                // Matrix33 scales alpha to 0.2, so the hatch pattern is drawn at about 20%
                // opacity.
                cm.Matrix33 = .2f;
                cm.Matrix44 = 1f;
                ia.SetColorMatrix(cm);

                System.Drawing.Bitmap bmp = new Bitmap(Width, Height);
                System.Drawing.Graphics gra = System.Drawing.Graphics.FromImage(bmp);
                // A 2 pixel gradient brush tiles across the rectangle, giving a fine diagonal
                // stripe pattern.
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new PointF(0, 2), new PointF(2, 0), System.Drawing.Color.Wheat, System.Drawing.Color.Transparent);
                
                gra.FillRectangle(brush, ClientRectangle);
                

                e.Graphics.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, Width, Height, GraphicsUnit.Pixel, ia);


                System.Drawing.StringFormat sf = new StringFormat();
                sf.Alignment = AlignmentHorizontal;
                sf.LineAlignment = AlignmentVertical;
                e.Graphics.DrawString(mtKey, Font, Brushes.Black, (System.Drawing.RectangleF)new System.Drawing.Rectangle(4, 4, Width - 8, Height - 8), sf);
                e.Graphics.DrawRectangle(new Pen(System.Drawing.Color.Black, 4), 1, 1, Width - 2, Height - 2);
                base.OnPaint(e);
            }
        }
        #endregion
    }
}

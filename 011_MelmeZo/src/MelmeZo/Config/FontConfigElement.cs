/*
 * Stores a Font in the shared slot and converts it to and from semicolon-separated text of family,
 * size, style and unit for XML. Reading Value goes through the base property, so an unset font
 * reads as the base default font.
 */
using System; 
using System.Xml.Serialization; 
using System.ComponentModel; 
using System.Drawing; 

namespace MelmeZo.Config
{ 
	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class FontConfigElement : ConfigElementBase
	{ 		public FontConfigElement()
		{
		}
		private string SerializeFont(Font font)
		{
			// For example, Arial 20 Bold in points becomes "Arial;20;Bold;Point"; the size is
			// formatted with the current culture.
			return string.Format ("{0};{1};{2};{3}", font.FontFamily.Name, font.Size, font.Style, font.Unit);
		}
		private Font DeserializeFont(string font)
		{
			// Expects the four fields written by SerializeFont in that order; fewer fields throw
			// IndexOutOfRangeException, and the size is parsed with the current culture.
			string[] fontData = font.Split(';');
			string fontName = fontData[0];
			Single fontSize = Convert.ToSingle(fontData[1]);
			FontStyle fontStyle = (FontStyle)Enum.Parse (typeof(FontStyle), fontData[2]);
			GraphicsUnit fontGraphicsUnit = (GraphicsUnit)Enum.Parse(typeof(GraphicsUnit), fontData[3]);
			return new Font(fontName, fontSize, fontStyle, fontGraphicsUnit);
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XmlValue
		{
			// An unset font is written as the base's default font. The base XMLValue returns ""
			// before reaching this when no font is set.
			get
			{
				return SerializeFont(Value);
			}
			set
			{
				Value = DeserializeFont(value);
			}
		}
		public override string ToString()
		{
			Font f = this.Value;
			return string.Format("{0};{1};{2}", f.Name, f.Size, f.Style);
		}
		[XmlIgnore()]
		public Font Value
		{
			get
			{
				return (Font)base.Value;
			}
			set
			{
				mValue = value;
			}
		}
	} 
} 

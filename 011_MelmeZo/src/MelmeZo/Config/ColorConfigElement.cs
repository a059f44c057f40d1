/*
 * Stores a Color config element and turns it into a text form for XML and back. XmlValue is the
 * form the serializer writes, and Value, hidden from XML, is the typed color. Named colors are
 * saved by name and all others as separate alpha, red, green and blue bytes.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.ComponentModel;

namespace MelmeZo.Config
{
    [Serializable]
    [TypeConverter(typeof(ConfigElementConverter))]
    public class ColorConfigElement : ConfigElementBase
    {
        [Browsable(false)]
        private enum ColorFormat
        {
            NamedColor,
            ARGBColor
        }
        /// <summary>
        /// Produces either "NamedColor:Red" or, for a color with A=255 R=10 G=20 B=30,
        /// "ARGBColor:255:10:20:30".
        /// </summary>
        private string SerializeColor(Color color)
        {
            if (color.IsNamedColor)
            {
                return string.Format("{0}:{1}", ColorFormat.NamedColor, color.Name);
            }
            return string.Format("{0}:{1}:{2}:{3}:{4}", ColorFormat.ARGBColor, color.A, color.R, color.G, color.B);
        }
        private Color DeserializeColor(string color)
        {
            byte a = 0;
            byte r = 0;
            byte g = 0;
            byte b = 0;
            string [] Values = color.Split(':');
            // The format word is parsed ignoring case; an unknown word throws, and each channel
            // must parse as a byte from 0 to 255.
            switch ((ColorFormat)System.Enum.Parse(typeof(ColorFormat), Values[0], true))
            {
                case ColorFormat.NamedColor:
                    return Color.FromName(Values[1]);
                case ColorFormat.ARGBColor:
                    a = byte.Parse(Values[1]);
                    r = byte.Parse(Values[2]);
                    g = byte.Parse(Values[3]);
                    b = byte.Parse(Values[4]);
                    return Color.FromArgb(a, r, g, b);
                default:
                    return Color.Empty;
            }

        }

        /// <summary>
        /// Reads and writes go through Value, so setting this string replaces the stored color.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public string XmlValue
        {
            get { return SerializeColor(this.Value); }
            set { this.Value = DeserializeColor(value); }
        }
        [XmlIgnore]
        public Color Value
        {
            get { return (Color)base.Value; }
            set { mValue = value; }
        }
        public ColorConfigElement()
        {
        }
        /// <summary>
        /// Leaves alpha out of the display text, so A=128 R=10 G=20 B=30 shows as "10:20:30".
        /// </summary>
        public override string ToString()
        {
            Color Data = this.Value;
            if (Data.IsNamedColor)
            {
                return Data.Name;
            }
            else
            {
                return string.Format("{0}:{1}:{2}", Data.R, Data.G, Data.B);
            }
        }
    }
}

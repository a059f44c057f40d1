/*
 * Holds an Image for a setting and exposes it to XML as a Base64 string of PNG bytes, with an
 * empty string meaning no image. The XmlValue getter encodes the current image, and its setter
 * decodes the text and replaces the image.
 */
using System; 
using System.Xml.Serialization; 
using System.ComponentModel; 
using System.Drawing; 
using System.IO; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class ImageConfigElement : ConfigElementBase
	{ 		public ImageConfigElement()
		{
		}
		private string SerializeImage(Image image)
		{
			if (image == null)
			{
				return "";
			}
			MemoryStream inMemoryCopy = new MemoryStream();
			try
			{
				// Every image is re-encoded as PNG, whatever format it was loaded from.
				image.Save(inMemoryCopy, System.Drawing.Imaging.ImageFormat.Png);
				inMemoryCopy.Position = 0;
				return Convert.ToBase64String(inMemoryCopy.ToArray());
			}
			finally
			{
				if (inMemoryCopy != null) inMemoryCopy.Dispose();
			}
		}
		private Image DeserializeImage(string image)
		{
			// Null or empty text means no image, which matches what SerializeImage writes for
			// null.
			if (image == null || image.Length == 0) return null;

			// The image reads from its stream while it lives, so the stream stays open with it.
			MemoryStream inMemoryCopy = new MemoryStream(Convert.FromBase64String(image));
			return Image.FromStream(inMemoryCopy);
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("")]
		public string XmlValue
		{
			get
			{
				return SerializeImage(Value);
			}
			set
			{
				Value = DeserializeImage(value);
			}
		}
		[XmlIgnore()]
		public Image Value
		{
			get
			{
				return (Image)mValue;
			}
			set
			{
				mValue = value;
			}
		}
		public override string ToString()
		{
			// The display text only says whether an image is set.
			if (mValue == null)
			{
				return "none";
			}
			else
			{
				return "image";
			}
		}
	} 
} 

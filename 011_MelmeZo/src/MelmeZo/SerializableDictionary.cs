/*
 * Writes each pair as an item element holding a key element and a value element, each filled by an
 * XmlSerializer for its type, and reads that layout back. The enclosing serializer writes the
 * wrapping element, but ReadXml must consume both of its tags.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MelmeZo
{
	/// <summary>
	/// A Dictionary that XmlSerializer can write and read, as item elements holding a key and a
	/// value element each. XmlSerializer refuses a plain Dictionary.
	/// </summary>
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
			// An empty wrapper has no end tag, so after reading it there is nothing more to
			// consume; calling ReadEndElement would fail.
			bool empty = reader.IsEmptyElement;
			reader.Read();
			if (empty) return;
			reader.MoveToContent();
			// Each pass consumes one whole item. Entries already in the dictionary are kept, and
			// for a duplicate key the later item wins.
			while (reader.NodeType == XmlNodeType.Element)
			{
				reader.ReadStartElement("item");
				reader.ReadStartElement("key");
				TKey key = (TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadStartElement("value");
				TValue value = (TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadEndElement();
				this[key] = value;
				reader.MoveToContent();
			}
			// Consumes the wrapper's end tag so the enclosing reader continues after the
			// dictionary.
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
			foreach (KeyValuePair<TKey, TValue> item in this)
			{
				writer.WriteStartElement("item");
				writer.WriteStartElement("key");
				keySerializer.Serialize(writer, item.Key);
				writer.WriteEndElement();
				writer.WriteStartElement("value");
				valueSerializer.Serialize(writer, item.Value);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
	}
}

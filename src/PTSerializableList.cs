/*
 * A List that writes and reads its items as XML. Each item goes through a cached serializer keyed
 * by its type name, so one list can hold several subclasses of T.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

public class PTSerializableList<T> : List<T>, IXmlSerializable
{
	public PTSerializableList()
	{
	}

	public void WriteXml(XmlWriter writer)
	{
		foreach (T item in this)
		{
		    string typename = item.GetType().AssemblyQualifiedName;
			XmlSerializer ser = PTSerializerCache.GetSerializer(typename);
			ser.Serialize(writer, item);
		}
	}

	public void ReadXml(XmlReader reader)
	{
		if (reader.IsEmptyElement)
		{
			return;
		}

		// Reads one child element per item until the reader is back on the list's own element
		// name, then steps past it. Each item's Type attribute picks the serializer and must name
		// T or a subtype.
		string rootElement = reader.Name;
		reader.Read();
		while (true)
		{
		    string typename = reader.GetAttribute("Type");
			System.Type itemType = string.IsNullOrEmpty(typename) ? null : System.Type.GetType(typename);
			if (itemType != null && !typeof(T).IsAssignableFrom(itemType))
			{
				throw new XmlException("Type '" + typename + "' is not a " + typeof(T).Name + ".");
			}
			XmlSerializer ser = PTSerializerCache.GetSerializer(typename);
			T item = (T) ser.Deserialize(reader);
		    Add(item);
			if (reader.Name == rootElement)
			{
				reader.Read();
				break;
			}
		}
	}

	public System.Xml.Schema.XmlSchema GetSchema()
	{
		return null;
	}
}

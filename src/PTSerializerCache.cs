/*
 * Caches one XmlSerializer per type-name string, built on first request from Type.GetType. Names
 * that do not resolve return null and are not cached. AddSerializer registers a serializer under
 * any key and throws if that key is already present.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public static class PTSerializerCache
{
    private static Dictionary<string, XmlSerializer> m_serializers = new Dictionary<string, XmlSerializer>();

    public static XmlSerializer GetSerializer(string typeName)
    {
        if (m_serializers.ContainsKey(typeName))
        {
            return m_serializers[typeName];
        }

        Type type = Type.GetType(typeName);
		if(type == null)
			return null;
        XmlSerializer ser = new XmlSerializer(type);
        m_serializers.Add(typeName, ser);
        return ser;
    }

    public static void AddSerializer(string key, XmlSerializer ser)
    {
        m_serializers.Add(key, ser);
    }
}

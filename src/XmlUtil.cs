using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// Typed reads and writes of XML values. A value is read from the attribute of that name or,
/// failing that, from the text of the child element of that name; a missing or unreadable value
/// gives the default. Numbers are read and written in the invariant culture, so data reads the
/// same whatever the player's language.
/// </summary>
public static class XmlUtil
{
	public static string GetString(XmlNode node, string name, string defaultValue)
	{
		string value = GetValue(node, name);
		return value != null ? value : defaultValue;
	}

	public static int GetInt(XmlNode node, string name, int defaultValue)
	{
		int result;
		string value = GetValue(node, name);
		if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return defaultValue;
	}

	public static float GetFloat(XmlNode node, string name, float defaultValue)
	{
		float result;
		string value = GetValue(node, name);
		if (value != null && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return defaultValue;
	}

	/// <summary>
	/// "true"/"false" in any case, or a number (0 is false).
	/// </summary>
	public static bool GetBool(XmlNode node, string name, bool defaultValue)
	{
		string value = GetValue(node, name);
		if (value != null)
		{
			bool result;
			int number;
			value = value.Trim();
			if (bool.TryParse(value, out result))
			{
				return result;
			}
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return number != 0;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// A member name in any case, or its number.
	/// </summary>
	public static T GetEnum<T>(XmlNode node, string name, T defaultValue) where T : struct
	{
		T result;
		string value = GetValue(node, name);
		if (value != null && Enum.TryParse<T>(value.Trim(), true, out result))
		{
			return result;
		}
		return defaultValue;
	}

	public static void SetInt(XmlElement element, string name, int value)
	{
		element.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
	}

	public static void SetFloat(XmlElement element, string name, float value)
	{
		element.SetAttribute(name, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static void SetBool(XmlElement element, string name, bool value)
	{
		element.SetAttribute(name, value ? "true" : "false");
	}

	private static string GetValue(XmlNode node, string name)
	{
		if (node == null)
		{
			return null;
		}

		if (node.Attributes != null)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				return attribute.Value;
			}
		}

		XmlNode child = node[name];
		if (child != null)
		{
			return child.InnerText;
		}

		return null;
	}
}

// Stand-in for the GameSparks SDK's GSData: a server object's fields, held in a dictionary and read back by type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameSparks.Core
{
	/// <summary>
	/// A getter returns null when the key is missing or its value is not of that kind. Nested
	/// objects are dictionaries (as JSON reads them) or GSData.
	/// </summary>
	public class GSData
	{
		protected Dictionary<string, object> m_data;

		public GSData()
		{
			m_data = new Dictionary<string, object>();
		}

		public GSData(IDictionary<string, object> data)
		{
			m_data = new Dictionary<string, object>(data);
		}

		public IDictionary<string, object> BaseData
		{
			get { return m_data; }
		}

		public string JSON
		{
			get { return DeltaDNA.MiniJSON.Json.Serialize(m_data); }
		}

		public bool ContainsKey(string key)
		{
			return m_data.ContainsKey(key);
		}

		public string GetString(string key)
		{
			return Get(key) as string;
		}

		public int? GetInt(string key)
		{
			return GetValue<int>(key);
		}

		public long? GetNumber(string key)
		{
			return GetValue<long>(key);
		}

		public float? GetFloat(string key)
		{
			return GetValue<float>(key);
		}

		public double? GetDouble(string key)
		{
			return GetValue<double>(key);
		}

		public bool? GetBoolean(string key)
		{
			return GetValue<bool>(key);
		}

		public GSData GetGSData(string key)
		{
			return ToGSData(Get(key));
		}

		public List<GSData> GetGSDataList(string key)
		{
			return GetList<GSData>(key, ToGSData);
		}

		public List<string> GetStringList(string key)
		{
			return GetList<string>(key, item => Convert.ToString(item, CultureInfo.InvariantCulture));
		}

		public List<int> GetIntList(string key)
		{
			return GetList<int>(key, item => Convert.ToInt32(item, CultureInfo.InvariantCulture));
		}

		public List<float> GetFloatList(string key)
		{
			return GetList<float>(key, item => Convert.ToSingle(item, CultureInfo.InvariantCulture));
		}

		public List<object> GetObjectList(string key)
		{
			return GetList<object>(key, item => item);
		}

		private object Get(string key)
		{
			object value;
			m_data.TryGetValue(key, out value);
			return value;
		}

		private T? GetValue<T>(string key) where T : struct
		{
			object value = Get(key);
			if (value is IConvertible)
			{
				try
				{
					return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
				}
			}
			return null;
		}

		private List<T> GetList<T>(string key, Func<object, T> convert)
		{
			IEnumerable items = Get(key) as IEnumerable;
			if (items == null || items is string)
			{
				return null;
			}

			List<T> list = new List<T>();
			foreach (object item in items)
			{
				list.Add(convert(item));
			}
			return list;
		}

		private static GSData ToGSData(object value)
		{
			if (value is GSData)
			{
				return (GSData)value;
			}
			IDictionary<string, object> dict = value as IDictionary<string, object>;
			return dict != null ? new GSData(dict) : null;
		}
	}
}

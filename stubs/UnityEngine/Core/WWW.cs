// Stands in for the Unity engine: UnityEngine.WWW, as on a device with no connection (file:// URLs are read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// A web request that is done at once: a file:// URL reads the file; any other URL ends with the error
	/// "offline", as the device has no connection. Nothing here opens a network connection.
	/// </summary>
	public class WWW : CustomYieldInstruction
	{
		readonly byte[] m_bytes = new byte[0];
		readonly string m_error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring("file://".Length));
				try
				{
					m_bytes = File.ReadAllBytes(path);
				}
				catch (Exception e)
				{
					m_error = e.Message;
				}
			}
			else
			{
				m_error = "offline";
			}
		}

		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

		public override bool keepWaiting { get { return false; } }
	}
}

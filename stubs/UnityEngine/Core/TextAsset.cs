// Stands in for the Unity engine: UnityEngine.TextAsset, a text or binary file from Resources.
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>The contents of a file under Resources/ (text read as UTF-8, and the raw bytes).</summary>
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		readonly string m_text;

		internal TextAsset(string path, bool fromFile)
		{
			m_bytes = File.ReadAllBytes(path);
			using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
			{
				m_text = reader.ReadToEnd();
			}
			name = Path.GetFileNameWithoutExtension(path);
		}

		public string text { get { return m_text; } }
		public byte[] bytes { get { return m_bytes; } }
	}
}

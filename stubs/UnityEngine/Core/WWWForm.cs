// Stands in for the Unity engine: UnityEngine.WWWForm, the fields of a form post (held, never sent).
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

		public void AddField(string fieldName, string value) { m_fields[fieldName] = value; }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { m_fields[fieldName] = contents; }
	}
}

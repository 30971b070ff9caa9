// Stand-in for the GameSparks SDK's response base: the answer's fields, and whether it carries an error.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class GSTypedResponse
	{
		private GSData m_baseData = new GSData();

		internal void SetData(GSData data)
		{
			m_baseData = data;
		}

		public GSData BaseData
		{
			get { return m_baseData; }
		}

		public bool HasErrors
		{
			get { return m_baseData.ContainsKey("error"); }
		}

		public GSData Errors
		{
			get { return m_baseData.GetGSData("error"); }
		}

		public GSData ScriptData
		{
			get { return m_baseData.GetGSData("scriptData"); }
		}

		public string JSONString
		{
			get { return m_baseData.JSON; }
		}

		public IDictionary<string, object> JSONData
		{
			get { return m_baseData.BaseData; }
		}
	}
}

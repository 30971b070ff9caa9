// Stand-in for the DeltaDNA SDK's engagement request: a decision point and the parameters sent with it.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class Engagement
	{
		private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

		public Engagement(string decisionPoint)
		{
			DecisionPoint = decisionPoint;
		}

		public string DecisionPoint { get; private set; }

		public Engagement AddParam(string key, object value)
		{
			m_parameters[key] = value;
			return this;
		}
	}
}

// Stand-in for the DeltaDNA SDK's engagement request: a decision point; nothing is sent, so its parameters are not kept.
namespace DeltaDNA
{
	public class Engagement
	{
		public Engagement(string decisionPoint)
		{
			DecisionPoint = decisionPoint;
		}

		public string DecisionPoint { get; private set; }

		public Engagement AddParam(string key, object value)
		{
			return this;
		}
	}
}

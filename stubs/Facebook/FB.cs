// Stand-in for the Facebook SDK's FB: the sign-in service; no one is logged in here, so every Graph API call fails.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void API(string query, HttpMethod method, Action<IGraphResult> callback, WWWForm formData)
		{
			if (callback != null)
			{
				callback(new GraphResult("Not logged in to Facebook"));
			}
		}

		private class GraphResult : IGraphResult
		{
			public GraphResult(string error)
			{
				Error = error;
			}

			public string Error { get; private set; }
		}
	}
}

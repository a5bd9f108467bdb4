// Stand-in for the Facebook sign-in (Facebook.Unity): no server. Nobody is signed in unless a test says so,
// and the Graph API keeps what is posted to it in memory and answers at once.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public enum HttpMethod { POST }

	public delegate void FacebookDelegate<T> (T result);

	public interface IGraphResult
	{
		string Error { get; }
	}

	class GraphResult : IGraphResult
	{
		public string Error { get; set; }
	}

	public static class FB
	{
		internal static readonly Dictionary<string, IDictionary<string, string>> graph = new Dictionary<string, IDictionary<string, string>> ();

		public static bool IsLoggedIn { get; internal set; }

		public static void API (string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
		{
			if (IsLoggedIn)
				graph [query] = formData;
			callback (new GraphResult { Error = IsLoggedIn ? null : "Not logged in" });
		}
	}
}

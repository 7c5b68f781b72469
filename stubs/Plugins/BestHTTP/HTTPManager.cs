// Stand-in for BestHTTP.HTTPManager (BestHTTP asset): the shared HttpClient behind every request.
using System.Net.Http;

namespace BestHTTP
{
	public static class HTTPManager
	{
		private static HttpClient _client;

		internal static HttpClient Client
		{
			get { return _client ?? (_client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan }); }
		}

		public static void Setup()
		{
			_ = Client;
		}
	}
}

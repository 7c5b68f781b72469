/*
 * Asks the sync call for topics by wrapping the topic-to-timestamp map as {"getTopics":{...}} and
 * supplying it as one POST argument.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Dramevio.Common.Utils;

	public class TopicsRequest : SyncRequest<TopicsResponse>
	{
		private readonly TopicsPostData _postData;

		public TopicsRequest(Dictionary<string, string> topicsTimestamps)
		{
			_postData = new TopicsPostData {getTopics = topicsTimestamps};
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			return new Dictionary<string, string>
			{
					{"getTopics", Json.SerializeToString(_postData, true)}
			};
		}

		private class TopicsPostData
		{
			public Dictionary<string, string> getTopics = new Dictionary<string, string>();
		}
	}
}

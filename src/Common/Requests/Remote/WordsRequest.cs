/*
 * Asks the sync call for words. On each CollectPostArgs call it serializes the word-to-timestamp
 * map as {"getWords":{...}} and posts it under getWords.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Dramevio.Common.Utils;

	public class WordsRequest : SyncRequest<WordsResponse>
	{
		private readonly Dictionary<string, string> _wordsTimestamps;

		public WordsRequest(Dictionary<string, string> wordsTimestamps)
		{
			_wordsTimestamps = wordsTimestamps;
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			var wordsPostData = new WordsPostData
			{
					getWords = _wordsTimestamps
			};

			return new Dictionary<string, string>
			{
					{"getWords", Json.SerializeToString(wordsPostData, true)}
			};
		}

		private class WordsPostData
		{
			public Dictionary<string, string> getWords = new Dictionary<string, string>();
		}
	}
}

/*
 * Sends word timestamps as one POST argument: the caller's dictionary goes into WordsPostData
 * under getLocaleIndependentWords, which is serialized to JSON under the key "getWords".
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
	public class WordsIndependentRequest : SyncRequest<WordsIndependentResponse>
	{
		private class WordsPostData
		{
			public Dictionary<string, string> getLocaleIndependentWords = new Dictionary<string, string>();
		}

		private readonly Dictionary<string, string> _wordsTimestamps;

		public WordsIndependentRequest(Dictionary<string, string> wordsTimestamps)
		{
			// Kept by reference, so the caller's changes made before CollectPostArgs runs are
			// included in the request.
			_wordsTimestamps = wordsTimestamps;
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			var data = new WordsPostData
			{
				getLocaleIndependentWords = _wordsTimestamps
			};

            var args = new Dictionary<string, string>
			{
                {"getWords", Json.SerializeToString(data, true)}
			};
			return args;
        }
    }
}

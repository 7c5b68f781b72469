/*
 * Deserialization target for the locale-independent words reply: a string-keyed map of word
 * records carrying ids, a timestamp, translations and media fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class WordsIndependentResponse : DataResponse
    {
        /// <summary>
        /// Json.NET fails deserialization when this key is missing from the reply.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, Word> localeIndependentWords;

		public class Word
		{
			public string WordId;
			public string id;
			public long timestamp;
			public string dbId;
			public string WordType;
			public string NativeTranslation;
			public string ASRGrammar;
			public string SFXAudio;
			public string Audio;
			public string Chinese;
			public string English;
			public string Image;
			public string Subtitles;
		}
	}
}

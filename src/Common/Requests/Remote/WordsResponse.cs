/*
 * Words part of a sync reply: a required map of word entries holding ids, a timestamp, a type, an
 * ASR grammar, audio and image references, English text and subtitles.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Core;
	using Newtonsoft.Json;
	public class WordsResponse : DataResponse
	{
		/// <summary>
		/// With Required.Always a reply lacking Words throws during parsing, which leaves this
		/// request's Result null.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, Word> Words;

		public class Word
		{

			public string WordId;
			public string id;
			public long timestamp;
			public string WordType;
			public string ASRGrammar;
			public string SFXAudio;
			public string Audio;
			public string English;
			public string Image;
			public string Subtitles;
		}
	}
}

/*
 * Deserialization target for the repetition vocabulary reply: a timestamp plus one vocabulary that
 * holds words grouped by integer feature key, with speech-score and success and fail counts for
 * each word.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class RepetitionVocabularyByFeatureResponse : DataResponse
    {
        public long repetitionVocabularyTimestamp;

        /// <summary>
        /// Json.NET fails deserialization when this property is absent from the reply, and the
        /// initializer only applies when the object is built directly.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public RepetitionVocabulary repetitionVocabulary = new RepetitionVocabulary();

        public class RepetitionVocabulary
        {
            public Dictionary<int, Feature> features;
            public int updateCount;
            public long lastFlashCardTimestamp;
        }
        
        public class Feature
        {
            /// <summary>
            /// Words are keyed by string, unlike the integer feature keys above.
            /// </summary>
            public Dictionary<string, Word> words;
        }

        public class Word
        {
            public int lastASRScore;
            public int avgASRScore;
            public int successCount;
            public int failCount;
            public long timestamp;
        }
    }
}

/*
 * Holds learning progress keyed by string, plus the timestamp of this snapshot. Each
 * PackageProgress carries ordering flags, points, a start timestamp and two keyed maps, topic
 * progress and lessons. The copy constructor and OrderByLesson work only on the ordering and
 * points fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Learning progress response
    /// </summary>
    public class LearningProgressResponse : DataResponse
    {
        /// <summary>
        /// Required.Always makes a reply without learningProgress fail to deserialize instead of
        /// leaving the field null.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, PackageProgress> learningProgress;

        public long learningProgressTimestamp;

        #region Nested types

        public class PackageProgress
        {
            public          long                            startTimestamp;
            public          int                             orderByTopic;
            public          int                             orderByLesson;
            public          int                             points;
            /// <summary>
            /// Both maps start empty, so a package whose JSON omits topics or lessons still has
            /// non-null dictionaries.
            /// </summary>
            public          Dictionary<string, TopicProgress> topics = new Dictionary<string, TopicProgress>();
            public          Dictionary<string, string>      lessons = new Dictionary<string, string>();

            #region Constructors

            public PackageProgress()
            {
            }

            /// <summary>
            /// Copies only the two order flags and points; startTimestamp stays 0 and topics and
            /// lessons stay empty.
            /// </summary>
            public PackageProgress(PackageProgress o)
            {
                orderByLesson = o.orderByLesson;
                orderByTopic = o.orderByTopic;
                points = o.points;
            }

            #endregion

            #region Properties

            [JsonIgnore]
            public bool OrderByLesson
            {
                // Example: orderByTopic 1 with orderByLesson 0 gives true; both 0 gives false; a
                // value of 2 in either field does not count, only exactly 1.
                get { return orderByTopic == 1 || orderByLesson == 1; }
            }

            [JsonIgnore]
            public int Points
            {
                get { return points; }
            }

            #endregion Properties

            #region Nested types

            public class TopicProgress
            {
                #region Constructors

                public TopicProgress()
                {
                }

                #endregion Constructors

                #region Fields

                public int      StarIndex;
                /// <summary>
                /// Points are kept as a string here, default "0", unlike the int points on
                /// PackageProgress.
                /// </summary>
                public string points       = "0";
                public List<int> StarProgress = new List<int>();

                #endregion Fields
            }

            #endregion Nested types
        }

        #endregion Nested types
    }
}

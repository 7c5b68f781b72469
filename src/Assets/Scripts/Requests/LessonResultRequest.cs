/*
 * Sends lesson and practice reports to the sync endpoint. The constructor copies the reports into
 * a LessonResultPost. CollectPostArgs asks that post for its encoded form: each report becomes
 * JSON, then UTF-8 bytes, then a base64 string. The strings are collected into
 * {"LessonResults":[...]}, and that JSON is posted under the form key "LessonResults".
 * BaseLessonReportData holds the fields every report shares, and each subclass adds the fields for
 * one kind of report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Lesson result sent from user device to the server via http request.
    /// </summary>
    public class LessonResultRequest : SyncRequest<LessonResultResponse>
    {
        /// <summary>
        /// Built once in the constructor; every call to CollectPostArgs re-encodes the same
        /// reports.
        /// </summary>
        private LessonResultPost _postData;

        /// <summary>
        ///     Record the result of the User after each level of the test.
        /// </summary>
        public LessonResultRequest(IEnumerable<BaseLessonReportData> lessonResults)
        {
            _postData = new LessonResultPost(lessonResults);
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            // The form key and the JSON property inside the value are both "LessonResults".
            return new Dictionary<string, string>
            {
                {"LessonResults", _postData.GetEncoded()}
            };
        }

        #region Nested types

        public class LessonResultPost
        {
            #region Fields

            public BaseLessonReportData[] LessonResults;

            #endregion Fields

            #region Constructors

            /// <summary>
            /// Leaves LessonResults null, so it must be assigned before GetEncoded is called.
            /// </summary>
            public LessonResultPost()
            {
            }

            public LessonResultPost(IEnumerable<BaseLessonReportData> lessonResults)
            {
                // ToArray takes a snapshot, so later changes to the source sequence are not sent,
                // and a lazy sequence is run only once.
                LessonResults = lessonResults.ToArray();
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Example: two reports give {"LessonResults":["&lt;base64 of report 1
            /// JSON&gt;","&lt;base64 of report 2 JSON&gt;"]}, in the order of the array; an empty
            /// array gives {"LessonResults":[]}.
            /// </summary>
            public string GetEncoded()
            {
                var sendData = new LessonResultsData();
                foreach (BaseLessonReportData lessonResult in LessonResults)
                {
                    string jsonLessonResult = Json.SerializeToString(lessonResult);
                    // UTF-8 keeps non-ASCII text intact before base64, which turns each report
                    // into a plain string inside the outer JSON.
                    var    bytesForPacking  = Encoding.UTF8.GetBytes(jsonLessonResult);
                    string encodedResult = Convert.ToBase64String(bytesForPacking);
                    sendData.lessonResults.Add(encodedResult);
                }
                string request = Json.SerializeToString(sendData);
                return request;
            }

            #endregion Methods

            #region Nested types

            public class LessonResultsData
            {
                #region Constructors

                public LessonResultsData()
                {
                    lessonResults = new List<string>();
                }

                #endregion Constructors

                #region Fields

                /// <summary>
                /// Serialized as "LessonResults" instead of the lower-case field name.
                /// </summary>
                [JsonProperty("LessonResults")]
                public List<string> lessonResults;

                #endregion Fields
            }

            #endregion Nested types
        }

        /// <summary>
        /// Fields shared by every report kind; times are strings except lessontime, and reportType
        /// is sent as given.
        /// </summary>
        public class BaseLessonReportData
        {
            public string guid;
            public string userid;
            public string timespent_starttime;
            public string timespent_endtime;
            public long   lessontime;
            public int    points;
            public string reportType;
            public string asrDiff;
        }

        public class LessonReportData : BaseLessonReportData
        {
            /// <summary>
            /// Sent to the server as "dblessonid".
            /// </summary>
            [JsonProperty("dblessonid")]
            public string lessonid;

            /// <summary>
            /// Kept on the client only; JsonIgnore keeps categoryid out of the serialized report.
            /// </summary>
            [JsonIgnore]
            public string categoryid;

            public string                packageid;
            public int                   correct;
            public int                   incorrect;
            public int                   score;
            public int                   status;
            public int                   maxpoints;
            public string                modename;
            public int                   stars;
            public int                   starsEarned;
            public string                detaildbid;
            public string                vmdetailtype;
            public string                detailscore;
            public List<int>             tryscores;
            public string                detailspeechtime;
            public int                   outroscore;
            public List<string>          audios;
            public UserOutroJson userOutroJson;
        }

        /// <summary>
        /// Report for a word repetition session; each Word holds its own speech time, success,
        /// score and text.
        /// </summary>
        public class VocabularyRepetitionReportData : BaseLessonReportData
        {
            public string featureid;
            public string flashcardWordType;
            public string requestSource;
            public List<Word> words;

            public class Word
            {
                public string id;
                public int    speechTime;
                public int    success;
                public string word;
                public int    score;
            }
        }

        /// <summary>
        /// Report that adds a progress blocker for the given topic.
        /// </summary>
        public class AddProgressBlockerReportData : BaseLessonReportData
        {
            public string topicId;
        }

        /// <summary>
        /// Report that updates a progress blocker, identified by blockerNumber and a string
        /// slotNumber.
        /// </summary>
        public class UpdateProgressBlockerReportData : BaseLessonReportData
        {
            public int    blockerNumber;
            public string slotNumber;
        }

        #endregion Nested types
    }
}

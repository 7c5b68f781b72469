/*
 * Reply listing the lessons found for the requested history range.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;


namespace Dramevio.Common.Requests.Dashboard
{
    public class GetActivityHistoryDetailsResponse : DataResponse
    {
        /// <summary>
        /// Most fields, including numeric-looking or flag-like ones such as score, duration and
        /// isTest, arrive as strings and must be parsed by callers; only starsEarned and stars are
        /// ints.
        /// </summary>
        public class Lesson
        {
            public string id;
            public string name;
            public string hasBestResult;
            public string duration;
            public string score;
            public string points;
            public string isTest;
            public string date;
            public string asrDiff;
            public string type;
            public string packageId;
            public string topicName;
            public string topicId;
            public string lessonName;

            public int starsEarned;
            public int stars;
        }

        public List<Lesson> lessons;
    }
}

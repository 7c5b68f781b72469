/*
 * Reads the reply to a lesson result post: an optional LessonResult block that carries a
 * UserOutroJson.
 */
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class LessonResultResponse : DataResponse
    {
        public LessonResultResponceData LessonResult;

        #region Nested types

        public class LessonResultResponceData
        {
            public UserOutroJson userOutroJson;
        }

        #endregion Nested types
    }
}

using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Sync learning progress of each learning package of User.
    /// </summary>
    public class LearningProgressRequest : SyncRequest<LearningProgressResponse>
    {
        #region Private fields

        /// <summary>
        /// Fixed at construction; another timestamp needs a new request.
        /// </summary>
        private readonly long _timestamp;

        #endregion

        #region Constructor

        /// <summary>
        ///     Create request for current user
        /// </summary>
        public LearningProgressRequest(long timestamp)
        {
            _timestamp = timestamp;
        }

        #endregion

        #region Base method override

        /// <summary>
        /// Sends the caller's timestamp as learningProgressTimestamp; the response carries a field
        /// of the same name.
        /// </summary>
        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string>
            {
                {"learningProgressTimestamp", _timestamp.ToString()}
            };
        }

        #endregion
    }
}

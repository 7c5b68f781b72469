/*
 * Posts a new progress blocker duration and day limit. The values are stored at construction and
 * placed into a nested post object on each CollectPostArgs call. They are sent as
 * {"setProgressBlockerDuration":{"duration":D,"dayLimit":L}} under a form key of the same name.
 */
using System.Collections.Generic;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class SetProgressBlockerDurationRequest : SyncRequest<SetProgressBlockerDurationResponse>
    {
        private readonly long _duration;
        private readonly long _dayLimit;

        public SetProgressBlockerDurationRequest(long duration, long dayLimit)
        {
            _duration = duration;
            _dayLimit = dayLimit;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            // A new post object is built on each call from the stored readonly values, so repeated
            // calls send identical JSON.
            var data = new SetProgressBlockerDurationPostData();
            data.setProgressBlockerDuration.duration = _duration;
            data.setProgressBlockerDuration.dayLimit = _dayLimit;
            
            return new Dictionary<string, string>
                   {
                       { "setProgressBlockerDuration", Json.SerializeToString(data) }
                   };
        }

        public class SetProgressBlockerDurationPostData
        {
            /// <summary>
            /// The field name is the outer JSON key, matching the form key.
            /// </summary>
            public DurationData setProgressBlockerDuration = new DurationData();

            public class DurationData
            {
                public long duration;
                public long dayLimit;
            }
        }
    }
}

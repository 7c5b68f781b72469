/*
 * Requests the user's profile data, always sending the fixed GET argument userDataTimestamp=0.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.Common.Requests.Dashboard
{
    public class UserDataRequest : SyncRequest<UserDataResponse>
    {
        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string>(1) { { "userDataTimestamp", "0" } };
        }
    }
}

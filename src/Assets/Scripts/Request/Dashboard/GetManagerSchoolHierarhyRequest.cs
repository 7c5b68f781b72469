/*
 * Issues a sync GET whose reply is the school hierarchy in GetManagerSchoolHierarhyResponse.
 */
using Dramevio.Common.Requests.Remote;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Dashboard
{
    public class GetManagerSchoolHierarhyRequest : SyncRequest<GetManagerSchoolHierarhyResponse>
    {
        public GetManagerSchoolHierarhyRequest()
        {
        }

        public override Dictionary<string, string> CollectGetArgs()
        {
            // The timestamp is always sent as "0"; capacity 1 fits the single argument.
            return new Dictionary<string, string>(1)
            {
                {"managerSchoolHierarchyTimestamp", "0"}
            };
        }

    }
}

/*
 * Sends one user-profile edit as a sync post. The constructor wraps the given
 * ChangeUserInfoReportData in a single-item ChangeUserInfoPostData, and CollectPostArgs serializes
 * that wrapper to JSON under the "userProfileEdits" argument. The reply is read as
 * ChangeUserInfoResponse.
 */
using Dramevio.Common.Requests.Remote;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Dashboard
{
    public class ChangeUserInfoRequest : SyncRequest<ChangeUserInfoResponse>
    {
        private ChangeUserInfoPostData _postData;

        public class ChangeUserInfoReportData
        {
            public enum Operations
            {
                /// <summary>
                /// modifyFields is the only member and the enum's zero value, so a newly created
                /// report already holds it.
                /// </summary>
                modifyFields,
            }

            public Operations operation;
            public Data data;

            public class Data
            {
                public string nickName;
                public string birthDate;
            }
        }

        public class ChangeUserInfoPostData
        {
            public List<ChangeUserInfoReportData> userProfileEdits;

            public ChangeUserInfoPostData()
            { }

            public ChangeUserInfoPostData(IEnumerable<ChangeUserInfoReportData> datas)
            {
                userProfileEdits = datas.ToList();
            }
        }

        public ChangeUserInfoRequest(ChangeUserInfoReportData data)
        {
            // The list holds only this one entry, so the posted userProfileEdits array always has
            // length one.
            _postData = new ChangeUserInfoPostData(new List<ChangeUserInfoReportData> { data });
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            // The whole wrapper is serialized, so the JSON under the userProfileEdits key is
            // itself an object containing a userProfileEdits array.
            return new Dictionary<string, string>
            {
                { "userProfileEdits", Json.SerializeToString(_postData, respectDefaultValues: true) }
            };
        }
    }
}

/*
 * Holds the server reply to ChangeUserInfoRequest: results lists one entry per submitted profile
 * edit, each echoing its operation with an error code and description.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class ChangeUserInfoResponse : DataResponse
    {
        public class Results
        {
            public class UserProfileEdit
            {
                public ChangeUserInfoRequest.ChangeUserInfoReportData.Operations operation;
                public int errorCode;
                public string errorDescr;
            }
            public List<UserProfileEdit> userProfileEdits;
        }
        public Results results;
    }
}

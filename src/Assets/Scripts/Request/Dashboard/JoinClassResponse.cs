/*
 * Reply to JoinClassRequest; results.classEdits reuses the request's report type, so each entry
 * returns its classId and errorCode.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class JoinClassResponse : DataResponse
    {
        public class Results
        {
            public List<JoinClassRequest.JoinClassReportData> classEdits;
        }
        public Results results;
    }
}

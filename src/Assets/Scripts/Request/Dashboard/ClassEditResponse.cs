/*
 * Reply to ClassEditRequest; results.classEdits reuses the request's report type to return each
 * edit with its errorCode and errorDescr.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class ClassEditResponse : DataResponse
    {
        public class Results
        {
            public List<ClassEditRequest.BaseClassEditReportData> classEdits;
        }
        public Results results;
    }
}

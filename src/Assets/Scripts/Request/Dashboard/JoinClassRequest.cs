/*
 * Posts a request to join one class. The constructor wraps a single JoinClassReportData in a
 * JoinClassPostData list, and CollectPostArgs serializes it under "classEdits", the same key
 * ClassEditRequest uses. JoinClassResponse reads the report type back, with an errorCode per
 * entry.
 */
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Common.Requests.Dashboard
{
    public class JoinClassRequest : SyncRequest<JoinClassResponse>
    {
        private JoinClassPostData _postData;

        public class JoinClassReportData
        {
            public enum Operations
            {
                /// <summary>
                /// joinClass is the only member and the enum's zero value, so a new report already
                /// holds it.
                /// </summary>
                joinClass,
            }

            public Operations operation;
            public string classId;
            public int errorCode;
        }

        public class JoinClassPostData
        {
            public List<JoinClassReportData> classEdits;

            public JoinClassPostData()
            { }

            public JoinClassPostData(IEnumerable<JoinClassReportData> datas)
            {
                classEdits = datas.ToList();
            }
        }

        public JoinClassRequest(JoinClassReportData data)
        {
            // The list holds only this one entry, so one join is sent per request.
            _postData = new JoinClassPostData(new List<JoinClassReportData> { data });
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>
            {
                { "classEdits", Json.SerializeToString(_postData, respectDefaultValues:true) }
            };
        }
    }
}

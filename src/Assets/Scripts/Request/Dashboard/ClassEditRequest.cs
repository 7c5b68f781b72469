/*
 * Posts a single class create, edit or delete operation. The constructor wraps one
 * BaseClassEditReportData in a BaseClassEditPostData list, and CollectPostArgs serializes that
 * wrapper as JSON under the "classEdits" argument. ClassEditResponse reads the same report type
 * back, which is why it also carries errorCode and errorDescr.
 */
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Common.Requests.Dashboard
{
    public class ClassEditRequest : SyncRequest<ClassEditResponse>
    {
        private BaseClassEditPostData _postData;
        public ClassEditRequest(BaseClassEditReportData data)
        {
            // Only the passed report is sent, so the list always has a single entry.
            _postData = new BaseClassEditPostData(new List<BaseClassEditReportData> { data });
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>
            {
                { "classEdits", Json.SerializeToString(_postData, respectDefaultValues: true) }
            };
        }

        public class BaseClassEditReportData
        {
            public enum ClassEditOperation
            {
                /// <summary>
                /// None is the enum's zero value, so a report whose operation is never assigned
                /// holds None.
                /// </summary>
                None,
                createClass,
                editClass,
                deleteClass,
            }

            public ClassEditOperation operation;
            public string schoolId;
            public string classId;
            public string className;
            public string admin;
            public List<string> assistants;
            public List<string> students;
            public int errorCode;
            public string errorDescr;
        }

        public class BaseClassEditPostData
        {
            public List<BaseClassEditReportData> classEdits;

            public BaseClassEditPostData()
            { }

            public BaseClassEditPostData(IEnumerable<BaseClassEditReportData> datas)
            {
                classEdits = datas.ToList();
            }
        }
    }
}

/*
 * Reply to GetClassInfo: the class name, or an error code with its description.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class GetclassInfoResponse : DataResponse
    {
        public string className;
        public int errorCode;
        public string errorDescr;
    }
}

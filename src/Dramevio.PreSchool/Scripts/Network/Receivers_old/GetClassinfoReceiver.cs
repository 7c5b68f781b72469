using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    public class GetClassinfoReceiver : RequestReceiver<GetClassInfo, GetclassInfoResponse>
    {
        public GetClassinfoReceiver(string classId) : base(new GetClassInfo(App.Instance.ServerInfo.apiHost, classId, AppSettings.Instance.AuthSettings.UserID))
        {
        }

        public GetclassInfoResponse RequestResult
        {
            get { return Response; }
        }
    }
}

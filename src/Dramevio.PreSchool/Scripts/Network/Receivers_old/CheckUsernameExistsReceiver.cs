using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class CheckUsernameExistsReceiver : RequestReceiver<CheckUsernameExistsRequest, CheckUsernameExistsResponse>
    {
        public CheckUsernameExistsReceiver(string username) : base(new CheckUsernameExistsRequest(App.Instance.ServerInfo.apiHost, username))
        {
        }
    }
}

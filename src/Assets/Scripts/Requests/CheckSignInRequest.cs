using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    public class CheckSignInRequest : SyncRequest<CheckSignInResponse>
    {
        private readonly string _signinId;

        public CheckSignInRequest(string signinId)
        {
            _signinId = signinId;
        }

        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string> { { "checkSignInId", _signinId ?? string.Empty } };
        }
    }
}

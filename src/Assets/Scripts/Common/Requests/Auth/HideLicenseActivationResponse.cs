/*
 * Reply to the hide-license POST: a Result string and an ErrorCode that starts at 10.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class HideLicenseActivationResponse : DataResponse
    {
        public string Result;

        public int ErrorCode = 10;
    }
}

/*
 * Reply carrying the looked-up phone plus the server's result text, numeric error code and error
 * description.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class GetWeChatUserPhoneResponse : DataResponse
    {
        public string Result;
        public int    ErrorCode;
        public string ErrorDescription;
        public string phone;
    }
}

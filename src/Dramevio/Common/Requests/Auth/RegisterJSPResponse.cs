/*
 * Reply to JSP registration; ErrorCode starts at 3, and that value stays when the JSON carries no
 * ErrorCode.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    using Newtonsoft.Json;

    public class RegisterJSPResponse : DataResponse
    {
		public int ErrorCode = 3;
		public string ErrorDescription;
		public string SessionId;
		public string UserId;
		public string Result;

		[JsonProperty("signinId")]
		public string SigninId;
		
		[JsonProperty("verificationRequired")]
		public int VerificationRequired;
    }
}

/*
 * Reply to the register endpoint: result text, error code and description, the new user id,
 * signinId and the verification flag.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    using Newtonsoft.Json;

    public class RegisterAPIResponse : DataResponse
    {
		public string Result;
		public int    ErrorCode;
		public string ErrorDescription;
		public string UserId;
		
		[JsonProperty("signinId")]
		public string SigninId;
		
		[JsonProperty("verificationRequired")]
		public int VerificationRequired;
    }
}

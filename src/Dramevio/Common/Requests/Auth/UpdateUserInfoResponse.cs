/*
 * Reply to a profile update; ErrorCode defaults to 10 and SigninId is read from the JSON key
 * "signId".
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    using Newtonsoft.Json;

    public class UpdateUserInfoResponse : DataResponse
    {
		public int ErrorCode = 10;
		public string UserId;
		
		[JsonProperty("signId")]
		public string SigninId;
		
		public string Result;
    }
}

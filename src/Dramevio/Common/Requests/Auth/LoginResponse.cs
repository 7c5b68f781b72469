/*
 * Reply shared by password login and WeChat social login: user id, names, role, email, login count
 * and verification flags, with explicit JSON names where they differ from the field names.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    using Newtonsoft.Json;

    public class LoginResponse : DataResponse
    {
        public string Result;
        /// <summary>
        /// ErrorCode starts at 10 and UserRole at "none", so those values remain when the server's
        /// JSON omits the fields.
        /// </summary>
        public int    ErrorCode = 10;
        public string ErrorDescription;
        public string UserId;

        [JsonProperty("username")]
        public string UserName;

        [JsonProperty("nickName")]
        public string NickName;

        [JsonProperty("userRole")]
        public string UserRole = "none";

        [JsonProperty("email")]
        public string Email;

        [JsonProperty("successfulLoginCount")]
        public int SuccessfulLoginCount;

        [JsonProperty("verificationRequired")]
        public int VerificationRequired;

        [JsonProperty("phoneVerified")]
        public int PhoneVerified;

        [JsonProperty("emailVerified")]
        public int EmailVerified;

        [JsonProperty("signinId")]
        public string SigninId;
    }
}

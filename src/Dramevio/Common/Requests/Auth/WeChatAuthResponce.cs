/*
 * WeChat user profile reply mapped from lowercase JSON keys: error code, openid and unionid,
 * nickname, sex, language, location fields and avatar URL.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    using Newtonsoft.Json;

    public class WeChatAuthResponce : DataResponse
    {
        /// <summary>
        /// ErrCode stays 0 when the key is absent.
        /// </summary>
        [JsonProperty("errcode")]
        public int ErrCode;

        [JsonProperty("openid")] 
		public string OpenID;

        [JsonProperty("nickname")]   
		public string NickName;

        [JsonProperty("sex")]   
		public string Sex;

        [JsonProperty("language")]   
		public string Language;

        [JsonProperty("city")]   
		public string City;

        [JsonProperty("province")]   
		public string Province;

        [JsonProperty("country")]   
		public string Country;

        [JsonProperty("headimgurl")]   
		public string HeadImgURL;

        [JsonProperty("unionid")]  
		public string UnionID;
    }
}

/*
 * Fetches SPID info from one of two regional service hosts chosen by Region, with Chinese as the
 * default.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class SpidInfoRequest : AppDataRequest<SpidInfoResponse>
    {
        public enum Region
        {
            Chinese,
            Singapore
        }

        private const string _QASAR_URL_FORMAT_CN = "http://cn.api.learning-service.example/service/getSpidInfo.jsp?spid={0}";
        private const string _QASAR_URL_FORMAT_SG = "http://sg.api.learning-service.example/service/getSpidInfo.jsp?spid={0}";

        public SpidInfoRequest(string spid, Region region = Region.Chinese) : base(string.Empty)
        {
            ServerRegion = region;
            // Any region other than Chinese selects the Singapore format; spid is placed in the
            // query as given.
            RequestUrl = string.Format(region == Region.Chinese ? _QASAR_URL_FORMAT_CN : _QASAR_URL_FORMAT_SG, spid);
        }

        public Region ServerRegion { get; private set; }
    }
}

/*
 * Reply to setting the content version: an error code and description on top of DataResponse.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    /// <summary>
    ///     App data response
    /// </summary>
    public class SetAppContentVersionResponse : DataResponse
    {
        public int    errorCode;
        public string errorDescr;
    }
}

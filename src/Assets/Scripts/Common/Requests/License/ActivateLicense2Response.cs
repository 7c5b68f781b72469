/*
 * Reply to the second activation endpoint, carrying a single Result string.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.License
{
    public class ActivateLicense2Response : DataResponse
    {
        public string Result;
    }
}

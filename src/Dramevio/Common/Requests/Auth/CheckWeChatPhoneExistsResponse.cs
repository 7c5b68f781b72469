/*
 * Deserialized reply telling whether a phone number already exists.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckWeChatPhoneExistsResponse : DataResponse
    {
        public bool exists;
    }
}

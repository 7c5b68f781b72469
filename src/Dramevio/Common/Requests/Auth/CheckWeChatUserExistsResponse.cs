/*
 * Deserialized reply telling whether a WeChat user already exists.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckWeChatUserExistsResponse : DataResponse
    {
        public bool exists;
    }
}

/*
 * Server-info sync request; CollectGetArgs supplies a single GET argument, serverInfoTimestamp,
 * fixed to "0".
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.Common.Requests.Auth
{
    public class ServerInfoRequest : SyncRequest<ServerInfoResponse>
    {
        public ServerInfoRequest() { }

        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string>(1)
                   {
                       { "serverInfoTimestamp", "0" }
                   };
        }
    }
}

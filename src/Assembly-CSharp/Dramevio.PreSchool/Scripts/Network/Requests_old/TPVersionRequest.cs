/*
 * Defines a sync request whose GET arguments always send userTPOptionsTimestamp as "0", and the
 * response type that carries the returned versionTP integer.
 */
using Dramevio.Common.Requests.Remote;
using System.Collections.Generic;

namespace Dramevio.PreSchool.Network
{
    public class TPVersionRequest : SyncRequest<TPVersionResponce>
    {
        public TPVersionRequest() : base()
        {
        }

        public override Dictionary<string, string> CollectGetArgs()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>(1);
            dict.Add("userTPOptionsTimestamp", "0");
            return dict;
        }
    }

    public class TPVersionResponce : Common.Requests.Core.DataResponse
    {
        /// <summary>
        /// Read by TPVersionReceiver, where 1 marks the user as old and any other value as not old.
        /// </summary>
        public int versionTP;
    }
}

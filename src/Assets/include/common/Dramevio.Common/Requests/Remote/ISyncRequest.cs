/*
 * Supplies GET and POST arguments as string maps, names the expected response type and processes
 * the response.
 */
using System;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    public interface ISyncRequest
    {
        Type ResponseType { get; }
        Dictionary<string, string> CollectGetArgs();
        Dictionary<string, string> CollectPostArgs();
        void ProcessResponse(object response);
    }
}

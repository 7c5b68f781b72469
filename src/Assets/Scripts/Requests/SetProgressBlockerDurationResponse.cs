using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Update status
    /// </summary>
    public class SetProgressBlockerDurationResponse : DataResponse
    {
    }
}

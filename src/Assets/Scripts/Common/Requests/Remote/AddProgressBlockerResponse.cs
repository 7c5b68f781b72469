/*
 * Adds no fields of its own; the reply's content is whatever DataResponse defines.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class AddProgressBlockerResponse : DataResponse
    {
    }
}

/*
 * Reply to GetUserIdRequest; errorCode is a string here, while the class responses use int.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class GetUserIdResponse : DataResponse
    {
      public string userId;
      public string nickName;
      public string errorDescr;
      public string errorCode;
    }
}

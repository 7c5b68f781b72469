using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    /// <summary>Status: 1 phone unknown, 2 known and verified, 3 known, not verified, one account, 4 several accounts.</summary>
    public class PhoneCheckResponse : DataResponse
    {
        public int Status;
        public bool PasswordExists;
    }
}

/*
 * Strips a leading "86" from phone numbers shown to the user.
 */
namespace Dramevio.Core
{
    using Dramevio.Common.Requests.Remote;

    public static class UserProfileUtils
    {
        public static string FilteredUserName()
        {
            return FilteredUserName(AppSettings.Instance.UserProfile.UserName, AppSettings.Instance.UserProfile.Phone);
        }

        public static string FilteredUserName(string username, string phone)
        {
            // Only when the user name is the phone number itself.
            if (username == phone && phone.Length == "8613000000000".Length && phone.StartsWith("86"))
                return phone.Remove(0, 2);

            return username;
        }

        public static string FilteredPhone()
        {
            return FilteredPhone(AppSettings.Instance.UserProfile.Phone);
        }

        public static string FilteredPhone(string phone)
        {
            // Only a 13-character number starting with "86" loses those two characters; any other
            // number is returned unchanged.
            if (phone.Length == "8613000000000".Length && phone.StartsWith("86"))
                return phone.Remove(0, 2);

            return phone;
        }
    }
}

using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    /// <summary>
    /// Receives the signed-in user's profile (sync userData) into AppSettings.UserProfile.
    /// </summary>
    public class UserDataReceiver : SyncReceiver
    {
        private readonly UserDataRequest _request = new UserDataRequest();

        public UserDataReceiver()
        {
            PushToSyncRequest(_request);
            AnalyticsService.PushSyncRequestAnalyticsData("User Data");
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            var result = _request.Result;
            if (result == null || result.userData == null)
            {
                AnalyticsService.UserDataRequest(new AnalyticsService.RequestResultTemplate(false));
                FireOnReceive(false, "Unable to receive user data!");
                return;
            }

            var data = result.userData;
            var profile = AppSettings.Instance.UserProfile;
            profile.UserName = data.userName;
            profile.NickName = data.nickName;
            profile.Email = data.email;
            profile.EmailVerified = data.emailVerified;
            profile.Phone = data.phone;
            profile.PhoneVerified = data.phoneVerified;
            profile.VerificationRequired = data.verificationRequired;
            profile.SchoolName = data.schoolName;
            profile.ClassName = data.className;
            profile.PhotoUrl = data.photoUrl;
            AppSettings.Instance.Save();
            AnalyticsService.UserDataRequest(new AnalyticsService.RequestResultTemplate(true));
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            AnalyticsService.UserDataRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            FireOnReceive(false, sender.Error);
        }
    }
}

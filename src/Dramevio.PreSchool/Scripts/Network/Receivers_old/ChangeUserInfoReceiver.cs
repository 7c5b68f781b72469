using System;
using System.Globalization;
using System.Linq;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    /// <summary>Sends a profile edit (nickname or birth date); once the server takes it, the local profile holds it too.</summary>
    public class ChangeUserInfoReceiver : SyncReceiver
    {
        private readonly ChangeUserInfoRequest _request;
        private readonly ChangeUserInfoRequest.ChangeUserInfoReportData.Data _data;

        public ChangeUserInfoReceiver(ChangeUserInfoRequest.ChangeUserInfoReportData data)
        {
            _data = data.data;
            _request = new ChangeUserInfoRequest(data);
            PushToSyncRequest(_request);
        }

        public ChangeUserInfoResponse RequestResult
        {
            get { return _request.Result; }
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            var edit = RequestResult == null || RequestResult.results == null ? null : RequestResult.results.userProfileEdits.FirstOrDefault();
            if (edit == null || edit.errorCode != 0)
            {
                FireOnReceive(false, edit == null ? "no answer" : edit.errorDescr);
                return;
            }

            var profile = AppSettings.Instance.UserProfile;
            if (_data.nickName != null)
                profile.NickName = _data.nickName;
            if (_data.birthDate != null)
                profile.BirthDate = DateTime.ParseExact(_data.birthDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}

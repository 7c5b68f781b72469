using System;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    /// <summary>
    /// Receives the SPID's server hosts, languages and demo user (getSpidInfo.jsp) into App.SpidInfo; kept for 60 minutes.
    /// </summary>
    public class SpidInfoReceiver : BaseReceiver
    {
        private const float _UPDATE_INTERVAL_MINUTES = 60f;

        private readonly SpidInfoRequest _request;

        public SpidInfoReceiver()
        {
            var spidInfo = App.Instance.SpidInfo;
            if (spidInfo != null && spidInfo.receiveTime > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
            {
                _isReceivingSkipped = true;
                return;
            }

            _request = new SpidInfoRequest(AppSettings.Instance.SPID.ToString(),
                AppSettings.Instance.Region == AppSettings.Regions.China ? SpidInfoRequest.Region.Chinese : SpidInfoRequest.Region.Singapore);
            _request.OnResponseSuccess += OnResponseSuccess;
            _request.OnResponseFailure += (sender, response) => FireOnReceive(false, sender.Error);
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            if (_request.Result == null)
            {
                FireOnReceive(false, "Unable to receive SPID info!");
                return;
            }

            App.Instance.SpidInfo = _request.Result;
            FireOnReceive(true, string.Empty);
        }
    }
}

/*
 * Runs a single license activation request for a key, sending the user's language setting along,
 * and turns its outcome into the base receiver's OnReceive signal. Handlers are attached in the
 * constructor, the request starts only when Receive is called, and Dispose aborts it if it is
 * still running.
 */
using System;
using Dramevio.Common.Requests.License;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ActivateLicenseReceiver : BaseReceiver
    {
        ActivateLicenseRequest _request;

        Action<ActivateLicenseResponse> _onResponse;

        public ActivateLicenseReceiver(string licenseKey, Action<ActivateLicenseResponse> onFinish)
            : base(true)
        {
            _onResponse = onFinish;

            _request = new ActivateLicenseRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.SPID,
                AppSettings.Instance.AuthSettings.UserID, licenseKey, AppSettings.Instance.UserSettings.Language);

            _request.OnResponseSuccess += CheckLicense_OnResponseSuccess;
            _request.OnResponseFailure += CheckLicense_OnResponseFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        void CheckLicense_OnResponseSuccess(Requests.Core.IAppDataRequest sender, object e)
        {
            var response = e as ActivateLicenseResponse;
            // If the payload is of another type the cast yields null, and that is reported as a
            // failure with a null error rather than an empty one.
            if (response != null)
            {
                if (_onResponse != null)
                {
                    // The caller's callback runs before FireOnReceive, so it gets the response
                    // before any OnReceive listener learns of success.
                    _onResponse(response);
                }
                   
                FireOnReceive(true, string.Empty);
            }
            else
            {
                FireOnReceive(false, (string)null);
            }
        }

        void CheckLicense_OnResponseFailure(Requests.Core.IAppDataRequest sender, object e)
        {
            FireOnReceive(false, sender.Error);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_request != null && _request.State == Requests.Core.RequestState.Running)
            {
                _request.Abort();
            }
        }
    }
}

/*
 * Wraps one license activation request that carries a license key and a list of packages. It runs
 * the request when Receive is called and reports the outcome through the base receiver's OnReceive
 * signal. The constructor builds the request from app-wide server and user settings and subscribes
 * both handlers. A parsed response is handed to the caller's callback first, and success is
 * signalled after that.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.License;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ActivateLicense2Receiver : BaseReceiver
    {
        ActivateLicense2Request _request;

        Action<ActivateLicense2Response> _onResponse;

        public ActivateLicense2Receiver(string licenseKey, List<string> packages, Action<ActivateLicense2Response> onFinish)
            : base(true)
        {
            _onResponse = onFinish;

            _request = new ActivateLicense2Request(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.SPID,
                AppSettings.Instance.AuthSettings.UserID, licenseKey, packages);

            _request.OnResponseSuccess += OnSuccess;
            _request.OnResponseFailure += OnFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        void OnSuccess(Requests.Core.IAppDataRequest sender, object e)
        {
            var response = e as ActivateLicense2Response;
            // A success event whose payload is not an ActivateLicense2Response is reported as a
            // failure with a null error string, not an empty one.
            if (response != null)
            {
                if (_onResponse != null)
                {
                    _onResponse(response);
                }

                FireOnReceive(true, string.Empty);
            }
            else
            {
                FireOnReceive(false, (string)null);
            }
        }

        void OnFailure(Requests.Core.IAppDataRequest sender, object e)
        {
            FireOnReceive(false, sender.Error);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Only a request that is still running is aborted; base Dispose marks the receiver
            // disposed first, so a later Receive logs an error instead of executing.
            if (_request != null && _request.State == Requests.Core.RequestState.Running)
            {
                _request.Abort();
            }
        }
    }
}

/*
 * Looks up a user id for a username through the API host, sending the SPID and API version, and
 * leaves the typed reply in the public Result field. Handlers are attached in the constructor,
 * Receive runs the request, and Dispose aborts it only while it is running.
 */
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class GetUserIdReceiver : BaseReceiver
    {
        public GetUserIdResponse Result;

        private GetUserIdRequest _request;
        
        public GetUserIdReceiver(string username) : base(true)
        {
            _request = new GetUserIdRequest(username,
                UnitySingleton<App>.Instance.ServerInfo.apiHost,
                AppSettings.Instance.SPID,
                AppSettings.Instance.API_VERSION);

            _request.OnResponseSuccess += OnSuccess;
            _request.OnResponseFailure += OnFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        void OnSuccess(Requests.Core.IAppDataRequest sender, object e)
        {
            // Result is assigned from the cast before the check, so a payload of another type
            // leaves Result null and fails with a null error.
            Result = e as GetUserIdResponse;

            if (Result != null )
            {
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

            if (_request != null && _request.State == Requests.Core.RequestState.Running)
            {
                _request.Abort();
            }
        }
    }
}

using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;

namespace Dramevio.PreSchool.Network
{
    /// <summary>Runs one request and keeps its answer; no answer counts as a failure.</summary>
    public abstract class RequestReceiver<TRequest, TResponse> : BaseReceiver where TRequest : AppDataRequest<TResponse> where TResponse : class
    {
        protected RequestReceiver(TRequest request) : base(true)
        {
            Request = request;
            Request.OnResponseSuccess += (sender, e) =>
            {
                Response = Request.Result;
                FireOnReceive(Response != null, Response != null ? string.Empty : "no answer");
            };
            Request.OnResponseFailure += (sender, e) => FireOnReceive(false, sender.Error);
        }

        public TRequest Request { get; private set; }

        public TResponse Response { get; private set; }

        protected override void ReceiveInternal()
        {
            Request.Execute();
        }
    }
}

using System;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    /// <summary>
    /// Receives a JSON resource from the media host and hands the parsed object to OnProcessed.
    /// </summary>
    public class ResourceJsonReceiver<T> : BaseReceiver where T : class
    {
        private readonly string _name;
        private readonly AppDataRequest<T> _request;

        public event Action<T> OnProcessed;

        public ResourceJsonReceiver(string name, string url)
        {
            _name = name;
            _request = new AppDataRequest<T>(url);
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
                FireOnReceive(false, "Unable to parse resource " + _name);
                return;
            }

            if (OnProcessed != null)
                OnProcessed(_request.Result);
            FireOnReceive(true, string.Empty);
        }
    }
}

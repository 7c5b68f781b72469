using UnityEngine;

using System;
using Dramevio.Common.Caching;

using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public abstract class BaseReceiver : IReceiver
    {
        #region Const / snapshot readonly

        protected const string RESP = "resp://";

        #endregion


        #region Events / Fields

        private readonly bool _isAtomicProgress;

        protected bool _isDisposed;
        protected bool _isReceivingSkipped;

        #endregion


        #region Properties

        public OnRecieveArgs OnReceive { get; set; }

        public virtual float Progress { get; private set; }

        public virtual long DownloadedBytes { get; private set; }

        public bool IsReceivingSkipped
        { 
            get
            {
                return _isReceivingSkipped;
            }
        }

        #endregion


        #region Ctor

        protected BaseReceiver(bool isAtomicProgress = true)
        {
            _isAtomicProgress = isAtomicProgress;
            // OnReceive has a public setter, so a caller that assigns it instead of adding to it
            // drops this handler, and Progress then never changes.
            OnReceive += OnItemReceived;
        }

        #endregion


        #region Protected Methods

        protected static string LoadResource(string path)
        {
            string assetPath = path.Substring(RESP.Length);
            UnityEngine.Object asset = UnityEngine.Resources.Load(assetPath, typeof (UnityEngine.Object));
            if (asset)
            {
                if (asset is TextAsset)
                    return (asset as TextAsset).text;

                Debug.LogError(string.Format("Resource at {0} isn't a text asset!", path));
            }
            else
            {
                Debug.LogError(string.Format("Can't find resource at {0}!", path));
            }
            return string.Empty;
        }

        protected static TDataType LoadResourceFromJson<TDataType>(string path) where TDataType : class
        {
            var data = LoadResource(path);
            return Json.DeserializeFromString<TDataType>(data);
        }

        protected static TResponseType UpdateAndRetrieveFromCache<TResponseType>(TResponseType result = null)
            where TResponseType : class, new()
        {
            return ResponseCaching.UpdateAndRetrieveFromCache(result, AppSettings.Instance.AuthSettings.UserID);
        }

        protected void FireOnReceive(bool isLoaded, string error)
        {
            if (OnReceive != null)
                OnReceive(isLoaded, error, isLoaded ? DataErrorType.NoError : DataErrorType.GenericError);
        }

        protected void FireOnReceive(bool isLoaded, DataError error)
        {
            if (OnReceive != null)
                OnReceive(isLoaded, error, error != null ? error.errorType : DataErrorType.GenericError);
        }

        #endregion


        #region Event Handlers

        void OnItemReceived(bool isLoaded, string error, DataErrorType errorType)
        {
            if (!isLoaded)
                return;

            if (_isAtomicProgress)
                Progress = 1.0f;
        }

        #endregion


        #region Public Methods

        public virtual void Register()
        {
        }

        public void Receive()
        {
            if (_isDisposed)
            {
                Debug.LogError("Attempt to load already loaded item!");
                return;
            }

            if (!_isReceivingSkipped)
                ReceiveInternal();
            else
                FireOnReceive(true, string.Empty);
        }

        protected virtual void ReceiveInternal()
        {
        }

        #endregion

        public virtual void Dispose()
        {
            _isDisposed = true;
        }
    }
}

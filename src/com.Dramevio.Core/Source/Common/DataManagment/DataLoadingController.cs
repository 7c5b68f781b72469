using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment
{
    /// <summary>
    /// Runs a group of receivers together (sync receivers share one batched call), reports their progress,
    /// and on failure lets the error handler offer a retry of the failed ones, unless the loading type is silent.
    /// </summary>
    public class DataLoadingController
    {
        private static readonly DataLoadingType[] _silentTypes =
        {
            DataLoadingType.Silent, DataLoadingType.IgnoreErrorHandling, DataLoadingType.BackgroundSyncing
        };

        private readonly List<IReceiver> _receivers;
        private readonly ErrorHandlerAdapter _errorHandler;
        private readonly Action<float> _onProgress;
        private readonly Action<bool> _onDone;
        private readonly DataLoadingType _loadingType;

        public DataLoadingController(List<IReceiver> receivers, ErrorHandlerAdapter errorHandler, Action<float> onProgress,
            Action<bool> onDone, DataLoadingType loadingType)
        {
            _receivers = receivers;
            _errorHandler = errorHandler;
            _onProgress = onProgress;
            _onDone = onDone;
            _loadingType = loadingType;
        }

        private float Progress
        {
            get { return _receivers.Count == 0 ? 1f : _receivers.Average(r => r.Progress); }
        }

        public IEnumerator InitiateLoad()
        {
            var pending = _receivers;
            while (true)
            {
                var failed = new List<IReceiver>();
                var left = pending.Count;
                var lastError = string.Empty;
                var lastErrorType = DataErrorType.None;

                foreach (var receiver in pending)
                {
                    var current = receiver;
                    OnRecieveArgs handler = null;
                    handler = (isLoaded, error, errorType) =>
                    {
                        current.OnReceive -= handler;
                        left--;
                        if (isLoaded) return;
                        failed.Add(current);
                        lastError = error;
                        lastErrorType = errorType;
                    };
                    current.OnReceive += handler;
                }

                foreach (var receiver in pending.ToList())
                    receiver.Receive();

                while (left > 0)
                {
                    _onProgress(Progress);
                    yield return null;
                }
                _onProgress(Progress);

                if (failed.Count == 0)
                {
                    _onDone(true);
                    yield break;
                }

                Debug.LogWarning(string.Format("Data loading failed ({0}): {1}", lastErrorType, lastError));
                if (_silentTypes.Contains(_loadingType))
                {
                    _onDone(false);
                    yield break;
                }

                bool? retry = null;
                _errorHandler.HandleError(lastError, lastErrorType, () => retry = true, () => retry = false);
                while (retry == null)
                    yield return null;

                if (!retry.Value)
                {
                    if (_loadingType == DataLoadingType.InitialLoad)
                        Application.Quit();
                    _onDone(false);
                    yield break;
                }

                pending = failed;
            }
        }
    }
}

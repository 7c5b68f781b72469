using System;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.DataManagment
{
    public enum DataLoadingType : byte
    {
        RetryCancel,
        CancelOnError,
        Retry
    }

    public delegate void OnRecieveArgs(bool isLoaded, string error, DataErrorType errorType = DataErrorType.None);

    public interface IReceiver

    {
        OnRecieveArgs OnReceive { get; set; }

        float Progress { get; }

        long DownloadedBytes { get; }

        void Receive();

        void Register();

        void Dispose();

        bool IsReceivingSkipped { get; }
    }
}

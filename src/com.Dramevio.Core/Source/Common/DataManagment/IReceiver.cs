/*
 * Defines the names of the loading modes and the receiver contract: a receiver reports progress
 * and downloaded bytes, then signals completion through its assignable OnReceive callback.
 */
using System;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.DataManagment
{
    /// <summary>
    /// The enum is backed by a byte and its members have no explicit numbers, so RetryCancel is 0
    /// and the 35 members run from 0 to 34.
    /// </summary>
    public enum DataLoadingType : byte
    {
        RetryCancel,
        CancelOnError,
        Retry,
        All,
        Async,
        AsyncFromServerOnly,
        BackgroundSyncing,
        ByPostMethod,
        CASH,
        CacheOrNetwork,
        Common,
        Default,
        DefaultLoading,
        Download,
        Dynamic,
        FullLoad,
        IgnoreErrorHandling,
        InitialLoad,
        Internet,
        LoadAll,
        LoadByStep,
        New,
        NoCache,
        /// <summary>
        /// None is 23, not 0, so a default-initialized value reads as RetryCancel.
        /// </summary>
        None,
        ONLINE_FIRST,
        PROGRESS_SERVER,
        Remote,
        Request,
        RequestAppSettings,
        Server,
        Silent,
        Static,
        Sync,
        Texture,
        Update
    }

    /// <summary>
    /// The error type defaults to None when a caller leaves it out.
    /// </summary>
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

namespace Dramevio.Common.Requests.Core

{
    /// <summary>
    /// The response arrives as object, so each handler must cast it to the type it expects.
    /// </summary>
    public delegate void OnResponseHandler(IAppDataRequest sender, object response);

    
    /// <summary>
    /// Requests state.
    /// </summary>
    public enum RequestState
    {
        Idle,
        Running,
        Processed
    }

    /// <summary>
    /// Interface of app data request
    /// </summary>
    public interface IAppDataRequest
    {
        /// <summary>
        /// Success and failure are separate events, so a caller needs both to learn when a request
        /// ends.
        /// </summary>
        event OnResponseHandler OnResponseSuccess;
        event OnResponseHandler OnResponseFailure;

        /// <summary>
        /// Gets a value indicating whether the request is executed.
        /// </summary>
        /// <value><c>true</c> if this instance is executed; otherwise, <c>false</c>.</value>
        RequestState State { get; }

        DataError Error { get; }

        /// <summary>
        /// Gets the response.
        /// </summary>
        /// <value>The response.</value>
        object Response { get; }

        /// <summary>
        /// Abort this request.
        /// </summary>
        void Abort();

        /// <summary>
        /// Execute this request.
        /// </summary>
        void Execute();

        /// <summary>
        /// Executes this request as coroutine.
        /// </summary>
        /// <returns>The coroutine.</returns>
        System.Collections.IEnumerator ExecuteCoroutine();
    }
}

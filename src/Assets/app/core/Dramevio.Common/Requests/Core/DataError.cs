namespace Dramevio.Common.Requests.Core 
{
    /// <summary>
    /// Data error type.
    /// </summary>
    public enum DataErrorType
    {
        /// <summary>
        /// No errors.
        /// </summary>
        None = 0,
        /// <summary>
        /// Server error.
        /// </summary>
        ServerError = 10,
        /// <summary>
        /// Connection error.
        /// </summary>
        ConnectionError = 11,
        /// <summary>
        /// Error in server response.
        /// </summary>
        ServerResponseError = 20,
        /// <summary>
        /// Internal: error in local handler.
        /// </summary>
        InternalHandlerError = 30,
        /// <summary>
        /// Internal: fail when getting response (IAppDataRequest).
        /// </summary>
        InternalFailError = 40,
        /// <summary>
        /// No errors (receivers).
        /// </summary>
        NoError = None,
        /// <summary>
        /// Receiver failed without a typed error.
        /// </summary>
        GenericError = 50
    }
}

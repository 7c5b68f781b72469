/*
 * Pairs an error category with a message. The parameterless constructor stands for no error, with
 * type None and an empty message. ToString and the implicit string conversion both return only the
 * message.
 */
using System;

namespace Dramevio.Common.Requests.Core
{
    public class DataError
    {
        public DataErrorType errorType;
        public string        error;

        public DataError()
        {
            errorType = DataErrorType.None;
            error = String.Empty;
        }

        public DataError(DataErrorType errorType, string error)
        {
            this.errorType = errorType;
            this.error = error;
        }

        public override string ToString()
        {
            return error;
        }

        public static implicit operator string (DataError error)
        {
            return error.error;
        }
    }
}

using System;

namespace Dramevio.Core
{
    /// <summary>Unix time: now in seconds or milliseconds, and a millisecond timestamp as a UTC date.</summary>
    public static class Timestamp
    {
        public static uint Now
        {
            get { return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        public static ulong NowMilliseconds
        {
            get { return (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        public static DateTime TimestampToTime(long milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime;
        }
    }
}

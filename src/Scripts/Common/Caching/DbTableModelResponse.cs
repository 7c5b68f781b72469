using SQLite;

namespace Dramevio.Common.Caching
{
    /// <summary>
    /// Cached response row: one entry (topic, word, package, category) as JSON with its server timestamp.
    /// </summary>
    public class DbTableModelResponse
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }

        public long Timestamp { get; set; }
    }
}

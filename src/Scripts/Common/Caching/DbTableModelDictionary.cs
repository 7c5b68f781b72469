using SQLite;

namespace Dramevio.Common.Caching
{
    /// <summary>
    /// Localization dictionary of one language: its strings as JSON.
    /// </summary>
    public class DbTableModelDictionary
    {
        [PrimaryKey]
        public string Id
        {
            get { return Key + "/" + Language; }
            set { }
        }

        public string Key { get; set; }

        public string Value { get; set; }

        public string Language { get; set; }

        public long Timestamp { get; set; }
    }
}

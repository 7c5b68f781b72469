using SQLite;

namespace Dramevio.Common.Caching
{
    /// <summary>
    /// Category ids of a feature in one language.
    /// </summary>
    public class DbTableModelFeatures
    {
        [PrimaryKey]
        public string Id
        {
            get { return Key + "/" + Language; }
            set { }
        }

        public string Key { get; set; }

        public string Language { get; set; }

        public string Categories { get; set; }

        public long Timestamp { get; set; }
    }
}

using SQLite;

namespace Dramevio.Common.Caching
{
    /// <summary>
    /// Downloaded resource: its key, the cached file and the content subversion it was fetched for.
    /// </summary>
    public class DbTableModelResources
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Path { get; set; }

        public int Subversion { get; set; }
    }
}

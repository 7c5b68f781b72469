using SQLite;

namespace Dramevio.Common.Caching
{
    /// <summary>
    /// Per-user cached responses: owned packages and learning progress as JSON.
    /// </summary>
    public class DbTableModelUsers
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string OwnedPackages { get; set; }

        public long OwnedPackagesTimestamp { get; set; }

        public string LearningProgress { get; set; }

        public long LearningProgressTimestamp { get; set; }

        public string RepetitionVocabulary { get; set; }

        public long RepetitionVocabularyTimestamp { get; set; }
    }
}

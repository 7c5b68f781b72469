namespace Dramevio.Common.Caching
{
    public class DbTableModelTopics : DbTableModelResponse
    {
    }
}

namespace Dramevio.Common.Caching
{
    public class DbTableModelWords : DbTableModelResponse
    {
    }
}

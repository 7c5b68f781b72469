namespace Dramevio.Common.Caching
{
    public class DbTableModelPackages : DbTableModelResponse
    {
    }
}

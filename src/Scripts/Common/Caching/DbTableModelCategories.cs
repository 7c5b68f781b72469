namespace Dramevio.Common.Caching
{
    public class DbTableModelCategories : DbTableModelResponse
    {
    }
}

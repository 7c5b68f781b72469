namespace Dramevio.PreSchool
{
    public enum PurchaseResult
    {
        Processed,
        Failed,
        Success
    }
}

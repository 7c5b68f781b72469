namespace Dramevio.PreSchool
{
    public enum PurchaseResult
    {
        Processed,
        Failed,
        Success = Processed // IAPWidget's name for the paid result that IAPFlow calls Processed
    }
}

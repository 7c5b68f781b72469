namespace DorneRen
{
    public static class CommonConstants
    {
        public const int ONE = 1;
        public const int THREE = 3;
    }
}

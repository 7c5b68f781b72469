namespace Dramevio.Common.Localization
{
    /// <summary>Captions shared by many windows.</summary>
    public static class CommonLocalization
    {
        public static string Ok
        {
            get { return LocalizationManager.GetString("talkingPetsUI", "ok"); }
        }
    }
}

namespace Dramevio
{
    /// <summary>Languages of the app's strings; the name is the locale the server uses.</summary>
    public enum LanguageCode
    {
        None,
        en_US,
        ja_JP,
        zh_CN,
        zh_TW,
        de_DE,
        id_ID,
        ko_KR,
        th_TH,
        vi_VN,
        es_MX,
        ms_MY,
        ru_RU,
        ar_SA
    }
}

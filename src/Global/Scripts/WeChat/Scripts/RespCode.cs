namespace Dramevio.PreSchool
{
    /// <summary>WeChat SDK answer codes (BaseResp.ErrCode).</summary>
    public enum RespCode
    {
        ERR_OK = 0
    }
}

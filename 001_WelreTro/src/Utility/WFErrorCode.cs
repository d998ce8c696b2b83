namespace WelreTro.Utility
{
    /// <summary>
    /// 应答的返回码.
    /// </summary>
    public class WFErrorCode
    {
        public const int Success = 0;
    }
}

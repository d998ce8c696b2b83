namespace Tornenor.Base.Common
{
    /// <summary>
    /// 连接状态.
    /// </summary>
    public enum ConnStatus
    {
        Connected,
        DisConnected
    }
}

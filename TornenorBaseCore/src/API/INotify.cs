namespace Tornenor.Base.API
{
    /// <summary>
    /// 标记通知界面.
    /// </summary>
    public interface INotify
    {
    }
}

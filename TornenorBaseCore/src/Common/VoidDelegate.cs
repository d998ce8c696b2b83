namespace Tornenor.Base.Common
{
    /// <summary>
    /// 无参数的通知.
    /// </summary>
    public delegate void VoidDelegate();
}

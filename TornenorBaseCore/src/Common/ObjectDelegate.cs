namespace Tornenor.Base.Common
{
    /// <summary>
    /// 以任意对象为参数的回调.
    /// </summary>
    public delegate void ObjectDelegate(object obj);
}

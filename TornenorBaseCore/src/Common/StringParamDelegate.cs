namespace Tornenor.Base.Common
{
    /// <summary>
    /// 以一个字符串为参数的回调.
    /// </summary>
    public delegate void StringParamDelegate(string value);
}

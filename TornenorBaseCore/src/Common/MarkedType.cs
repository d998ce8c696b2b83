namespace Tornenor.Base.Common
{
    /// <summary>
    /// 标记种类; 0 为文字标记, 其余为图形标记.
    /// </summary>
    public enum MarkedType
    {
        MarkedText = 0
    }
}

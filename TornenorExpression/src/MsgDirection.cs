namespace Tornenor.Expression
{
    /// <summary>
    /// 消息框的方向：买入、卖出按方向着色，Right 时按钮靠右排列
    /// </summary>
    public enum MsgDirection
    {
        None,
        Buy,
        Sell,
        Right
    }
}

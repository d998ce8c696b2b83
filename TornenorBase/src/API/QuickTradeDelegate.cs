namespace Tornenor.Base.API
{
    /// <summary>
    /// 快速交易路由事件的处理方法
    /// </summary>
    public delegate void QuickTradeDelegate(object sender, QuickTradeEventArgs e);
}

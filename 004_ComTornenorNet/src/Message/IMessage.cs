namespace Com.Tornenor.Net.Message
{
    /// <summary>
    /// 收发的消息.
    /// </summary>
    public interface IMessage
    {
    }
}

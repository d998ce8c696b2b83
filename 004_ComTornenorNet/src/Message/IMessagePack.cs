namespace Com.Tornenor.Net.Message
{
    /// <summary>
    /// 报文编解码.
    /// </summary>
    public interface IMessagePack
    {
        byte[] Pack(IMessage message);

        /// <summary>
        /// 返回 null 表示报文不完整, 需等待更多数据; 报文损坏时抛出异常.
        /// </summary>
        IMessage Unpack(byte[] buffer, ref int offset);

        IMessage Unpack(IMessage message);
    }
}

namespace Com.Tornenor
{
    /// <summary>
    /// 消息方向.
    /// </summary>
    public enum MessageType
    {
        Request,
        Response
    }
}

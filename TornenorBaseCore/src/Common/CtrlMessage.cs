/*
 * A message passed between views: a MessageType plus optional data that defaults to null. The
 * constructor is private, so messages are built only through CreateMessage.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 界面间传递的消息: 类型加数据.
    /// </summary>
    public class CtrlMessage
    {
        public MessageType Type { get; private set; }

        public object Data { get; private set; }

        private CtrlMessage(MessageType type, object data)
        {
            Type = type;
            Data = data;
        }

        public static CtrlMessage CreateMessage(MessageType type, object data = null)
        {
            return new CtrlMessage(type, data);
        }
    }
}

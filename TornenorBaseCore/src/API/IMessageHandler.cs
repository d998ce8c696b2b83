/*
 * Declares the single callback through which a receiver is handed a CtrlMessage.
 */
using Tornenor.Base.Common;

namespace Tornenor.Base.API
{
    /// <summary>
    /// MessageCenter 的消息接收者.
    /// </summary>
    public interface IMessageHandler
    {
        void HandleMessage(CtrlMessage message);
    }
}

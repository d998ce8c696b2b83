/*
 * A process-wide broadcaster: handlers register once, and each CtrlMessage passed to GotMessage
 * goes to every registered handler in registration order. A lock guards the handler list, but
 * dispatch runs over a copy taken under that lock. A handler can therefore register others during
 * delivery without blocking or a collection-modified error, and handlers added that way miss the
 * message already in progress.
 */
using System.Collections.Generic;
using Tornenor.Base.API;
using Tornenor.Base.Common;

namespace Tornenor.Base.Core
{
    /// <summary>
    /// 消息中心: 把每条 CtrlMessage 交给所有已注册的接收者. 在调用方线程上分发,
    /// 接收者自己切换到界面线程.
    /// </summary>
    public class MessageCenter
    {
        private static MessageCenter _instance;
        private static readonly object Locked = new object();

        private readonly List<IMessageHandler> _handlers = new List<IMessageHandler>();

        private MessageCenter()
        {
        }

        /// <summary>
        /// Double-checked locking so that concurrent first calls still share one instance.
        /// </summary>
        public static MessageCenter Instance()
        {
            if (_instance == null)
            {
                lock (Locked)
                {
                    if (_instance == null)
                    {
                        _instance = new MessageCenter();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 同一接收者只注册一次.
        /// </summary>
        public void RegisterHandler(IMessageHandler handler)
        {
            lock (_handlers)
            {
                // A null handler is ignored, and a handler already present by Equals is not added
                // a second time.
                if (handler != null && !_handlers.Contains(handler))
                {
                    _handlers.Add(handler);
                }
            }
        }

        public void GotMessage(CtrlMessage message)
        {
            IMessageHandler[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                // An exception from one handler stops delivery to the rest and propagates to the
                // caller of GotMessage.
                handler.HandleMessage(message);
            }
        }
    }
}

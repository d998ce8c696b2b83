/*
 * Registers two recording handlers with MessageCenter, one of them twice, and sends one message.
 * It then checks that each handler got the message exactly once, with its type and data object
 * intact.
 */
using System.Collections.Generic;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Xunit;

namespace WelreTro.Tests.Base
{
    public class MessageCenterTests
    {
        /// <summary>
        /// Keeps every message it is handed, in arrival order, so deliveries can be counted.
        /// </summary>
        private class Recorder : IMessageHandler
        {
            public readonly List<CtrlMessage> Messages = new List<CtrlMessage>();

            public void HandleMessage(CtrlMessage message)
            {
                Messages.Add(message);
            }
        }

        [Fact]
        public void EveryRegisteredHandlerGetsEachMessageOnce()
        {
            var first = new Recorder();
            var second = new Recorder();
            MessageCenter.Instance().RegisterHandler(first);
            MessageCenter.Instance().RegisterHandler(second);
            // Registering first a second time must not make it receive the message twice.
            MessageCenter.Instance().RegisterHandler(first);

            var field = new SymbolField { Symbol = "600000" };
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ForwardTrend, field));

            Assert.Single(first.Messages);
            Assert.Single(second.Messages);
            Assert.Equal(MessageType.ForwardTrend, second.Messages[0].Type);
            Assert.Same(field, second.Messages[0].Data);
        }
    }
}

/*
 * Holds the status, id and type fields shared by messages, and leaves each subclass to supply its
 * service name.
 */
using System;

namespace Com.Tornenor.Net.Message
{
    public abstract class BaseMessage : IMessage
    {
        public int ErrorNo { get; set; }

        public int ReturnCode { get; set; }

        public string ErrorInfo { get; set; }

        public int Id { get; set; }

        public MessageType MessageType { get; set; }

        public abstract Object ServiceName { get; }
    }
}

/*
 * Exposes lifecycle and message notifications as .NET events carrying NetEventArgs, connection
 * control through Connect and Close, and sending through Write. GetAttribute and SetAttribute
 * attach values to the session by key.
 */
using System;
using Com.Tornenor.Net.Handler;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net
{
    /// <summary>
    /// 一个 TCP 会话. Opened 为连接建立, Created 为登录成功.
    /// </summary>
    public interface ISession
    {
        event EventHandler<NetEventArgs> ConnectTimeout;

        event EventHandler<NetEventArgs> Created;

        event EventHandler<NetEventArgs> Opened;

        event EventHandler<NetEventArgs> Closed;

        event EventHandler<NetEventArgs> ExceptionCaught;

        event EventHandler<NetEventArgs> MessageReceived;

        bool IsConnected { get; }

        ISessionHandler Handler { get; }

        void Connect();

        void Close();

        void Write(IMessage message);

        /// <summary>
        /// 暂存消息, 会话登录成功后补发.
        /// </summary>
        void PrePutMessage(IMessage message);

        IMessage PollMessage();

        object GetAttribute(string key);

        void SetAttribute(string key, object value);
    }
}

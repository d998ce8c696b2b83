/*
 * Base quote message that keeps a parsed DataHead and, when built from bytes, the raw buffer. Id
 * and ServiceName read and write through the head. They return -1 or null when no head is set,
 * which only a subclass can cause through the protected setter.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Protocol.Quote
{
    public class QuoteMessage : BaseMessage
    {
        /// <summary>
        /// 数据包头
        /// </summary>
        public DataHead DataHead { get; protected set; }
        /// <summary>
        /// Raw bytes the message was read from. The parameterless and type constructors leave it
        /// null.
        /// </summary>
        public byte[] Stream { get; protected set; }
        /// <summary>
        /// 数据是否已经解压
        /// </summary>
        public bool IsAfterDescompress { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuoteMessage()
        {
            DataHead = new DataHead();
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type">消息类型</param>
        public QuoteMessage(ushort type)
        {
            DataHead = new DataHead(type);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="buffer">消息数据</param>
        public QuoteMessage(byte[] buffer)
        {
            // A null buffer becomes an empty array, so on this path Stream is never null and
            // DataHead is always parsed from an array.
            if (buffer == null)
            {
                buffer = new byte[0];
            }
            Stream = buffer;
            DataHead = new DataHead(buffer, 0);
        }
        /// <summary>
        /// 消息ID
        /// </summary>
        public Int32 Id
        {
            get
            {
                if (DataHead != null)
                {
                    return DataHead.Key;
                }
                return -1;
            }
            set
            {
                // With no head, the assigned value is dropped without error.
                if (DataHead != null)
                {
                    DataHead.Key = value;
                }
            }
        }
        /// <summary>
        /// 消息名
        /// </summary>
        public override object ServiceName
        {
            get
            {
                if (DataHead != null)
                {
                    // The head's type code is returned boxed as the service name.
                    return DataHead.Type;
                }
                return null;
            }
        }
    }
}

/*
 * Builds an outgoing quote packet: a 20-byte head, made of a DataHead in the first 16 bytes
 * followed by Size and Option, then the bytes of each added IQuoteRequest in the order added.
 * Length, CalculateSize and GetBytes all work from the current request list, so add the requests
 * before calling CalculateSize and GetBytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote
{
    public class AskData : Message.BaseMessage
    {
        /// <summary>
        /// Sixteen bytes of DataHead plus Size and Option; request bodies start right after it.
        /// </summary>
        public const int HEAD_LENGTH = 20;          //报文长度（20字节）
        List<IQuoteRequest> requests;                //请求列表，每一个包中含有内容

        public AskData(DataHead dataHead)
        {
            this.Size = 0;
            this.requests = new List<IQuoteRequest>();
            this.DataHead = dataHead;
        }

        public DataHead DataHead
        {
            get;
            protected set;
        }

        public Int16 Size { get; protected set; }

        public Int16 Option { get; set; }

        /// <summary>
        /// 是否手动计算包体占用长度
        /// </summary>
        public bool Manual { get; protected set; }

        /// <summary>
        /// 根据请求列表计算包体的长度
        /// </summary>
        public void CalculateSize()
        {
            Manual = true;
            // The body length leaves out the head. For DataHead.Type 3082, Size is that byte
            // count; otherwise it counts 8-byte units rounded up, so three 4-byte requests give 12
            // bytes and a Size of 2.
            var length = Length - HEAD_LENGTH;
            if (DataHead != null && DataHead.Type == 3082)
            {
                Size = (short)length;
            }
            else
            {
                Size = (short)Math.Ceiling(length / 8.0);
            }
        }

        /// <summary>
        /// 添加请求
        /// </summary>
        /// <param name="request"></param>
        public void AddRequest(IQuoteRequest request)
        {
            // Null requests are dropped, so they add nothing to Length or to the bytes.
            if (request == null)
                return;
            requests.Add(request);
        }

        public byte[] GetBytes()
        {
            byte[] buffer = new byte[Length];
            int offset = 0;
            if (DataHead != null)
            {
                DataHead.GetBytes().CopyTo(buffer, ref offset);
            }
            // Size is written at byte 16 whether or not a DataHead was copied, so a null head
            // leaves the first 16 bytes zero.
            offset = 16;
            Size.CopyTo(buffer, ref offset);
            Option.CopyTo(buffer, ref offset);
            foreach (var request in requests)
            {
                request.GetBytes().CopyTo(buffer, ref offset);
            }
            return buffer;
        }

        public int Length
        {
            get
            {
                // With no requests the packet is 20 bytes, and CalculateSize then sets Size to 0.
                int length = HEAD_LENGTH;  //头长度
                foreach (var request in requests)
                {
                    length += request.Length;
                }
                return length;
            }
        }

        public List<IQuoteRequest> Requests
        {
            get { return requests; }
        }

        /// <summary>
        /// Setter only. It needs a non-null DataHead, and keeps its Key equal to the base message
        /// Id.
        /// </summary>
        public new int Id
        {
            set
            {
                DataHead.Key = value;
                base.Id = value;
            }
        }

        public override object ServiceName
        {
            get
            {
                if (DataHead != null)
                {
                    return DataHead.Type;
                }
                return null;
            }
        }
    }
}

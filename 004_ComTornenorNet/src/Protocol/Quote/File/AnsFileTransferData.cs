/*
 * Parses a file-transfer answer body: a 32-bit check value, a 32-bit size, then that many data
 * bytes. The buffer is checked to hold the data bytes before they are copied into Data.
 */
using Com.Tornenor.Net.Utilities;
using System;

namespace Com.Tornenor.Net.Protocol.Quote.File
{
    public class AnsFileTransferData : QuoteAnswerData
    {
        #region Constructors

        /// <summary>
        /// 文件传输
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public AnsFileTransferData(byte[] buffer, int offset = 0) : base(buffer, offset)
        {

        }

        public AnsFileTransferData(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {
        }

        #endregion

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            // offset is passed by value, so whatever base.Construct reads does not move it. CRC is
            // read from the same offset the base received.
            CRC = buffer.GetInt32(ref offset);
            Size = buffer.GetInt32(ref offset);
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, Size);
			
            // A size of 0 gives an empty Data. CRC is only stored and is not checked against Data.
            Data = new byte[Size];
            Array.Copy(buffer, offset, Data, 0, Data.Length);
        }

        /// <summary>
        /// 校验码
        /// </summary>
        public int CRC { get; protected set; }

        /// <summary>
        /// 数据大小
        /// </summary>
        public int Size { get; protected set; }

        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Data { get; protected set; }
    }
}

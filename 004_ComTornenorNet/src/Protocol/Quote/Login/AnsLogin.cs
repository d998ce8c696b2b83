/*
 * Parses the login answer and builds the fixed 128-byte login request, which holds two 64-byte
 * text fields, User then Password.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Login
{
    public class AnsLogin : QuoteAnswerData
    {
        public AnsLogin(byte[] buffer, int offset = 0) : base(buffer, offset) { }
        public AnsLogin(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset) { }
        protected override void Construct(byte[] buffer, int offset)
        {
            // The first 32 bits pack a status in the low two bits and Size in the rest; they are
            // read straight from offset without calling base.Construct.
            var temp = buffer.GetInt32(ref offset);
            // A status of 0 or 1 is kept and 2 or 3 becomes -1; for example, 41 (binary 101001)
            // gives Error 1 and Size 10.
            Error = temp & 0x03;
            if (Error > 1)
            {
                Error = -1;
            }
            Size = temp >> 2;
            // Everything after the first four bytes is read as Info.
            Info = buffer.GetString(buffer.Length - offset, ref offset);
        }

        public Int32 Error { get; private set; }

        public Int32 Size { get; private set; }

        public string Info { get; private set; }
    }

    public class LoginRequest : IQuoteRequest
    {
        public const int LENGTH = 128;
        public byte[] GetBytes()
        {
            byte[] buffer = new byte[LENGTH];
            int offset = 0;
            if (User != null)
            {
                User.CopyTo(64, buffer, ref offset);
            }
            else
            {
                // A null User leaves its 64 bytes zero but still moves on to the Password field; a
                // null Password leaves the last 64 bytes zero.
                offset += 64;
            }
            if (Password != null)
            {
                Password.CopyTo(64, buffer, ref offset);
            }
            return buffer;
        }

        public int Length { get { return LENGTH; } }

        public string User
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }
    }
}

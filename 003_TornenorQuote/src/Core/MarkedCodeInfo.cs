/*
 * A serializable holder that pairs a marked code with a type number and its content.
 */
namespace Tornenor.Quote.Core
{
    using System;

    [Serializable]
    public class MarkedCodeInfo
    {
        public string MarkedCode;
        public int MarkedType;
        public string MarkedContent;
    }
}

/*
 * Declares a serializable exception derived from ApplicationException, whose constructors only
 * pass their arguments on to the base class.
 */
using System;

namespace Com.Tornenor.Net
{
    /// <summary>
    /// 连接异常.
    /// </summary>
    [Serializable]
    public class ConnException : ApplicationException
    {
        public ConnException()
        { }
        public ConnException(string message)
            : base(message)
        {}
        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public ConnException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}

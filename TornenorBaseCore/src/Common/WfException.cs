using System;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// An error raised by the application's own rules; the message is shown to the user or logged.
    /// </summary>
    public class WfException : Exception
    {
        public WfException(string message) : base(message)
        {
        }
    }
}

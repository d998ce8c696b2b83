/*
 * Flattens an exception chain into text: one "full type name: message" line per exception, from
 * the outermost to the innermost, then the outermost stack trace. Null gives an empty string.
 */
using System;
using System.Text;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 通用工具.
    /// </summary>
    public static class WfUtil
    {
        /// <summary>
        /// 异常及其内部异常的类型和消息, 每层一行, 最后是最外层的调用栈.
        /// </summary>
        public static string GetExceptionMessage(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }
            var text = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                text.Append(e.GetType().FullName).Append(": ").AppendLine(e.Message);
            }
            // Inner exceptions' stack traces are not included; an exception that was never thrown
            // has a null trace and adds nothing.
            text.Append(ex.StackTrace);
            return text.ToString();
        }
    }
}

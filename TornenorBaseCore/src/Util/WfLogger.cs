/*
 * Appends timestamped, leveled lines to a per-day log file in the application base directory. The
 * Error and Warn overloads format exceptions through WfUtil.GetExceptionMessage, and all of them
 * funnel into Write. The file name is taken from the local date at each write, so writes after
 * midnight go to a new file.
 */
using System;
using System.IO;
using System.Text;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 日志, 追加写入程序所在目录的 log_yyyyMMdd.log, 每天一个文件.
    /// </summary>
    public static class WfLogger
    {
        private static readonly object Locked = new object();

        public static void Error(Exception ex)
        {
            Write("ERROR", WfUtil.GetExceptionMessage(ex));
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Warn(Exception ex)
        {
            Write("WARN", WfUtil.GetExceptionMessage(ex));
        }

        public static void Warn(string message)
        {
            Write("WARN", message);
        }

        private static void Write(string level, string message)
        {
            var now = DateTime.Now;
            var path = Path.Combine(AppContext.BaseDirectory, "log_" + now.ToString("yyyyMMdd") + ".log");
            // A line is the millisecond timestamp, the level in brackets and the message.
            // Exception text keeps its own line breaks, so one entry can span several lines.
            var line = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine;
            // The lock serialises appends from threads in this process so entries do not
            // interleave; IO and access failures are swallowed inside it.
            lock (Locked)
            {
                try
                {
                    File.AppendAllText(path, line, Encoding.UTF8);
                }
                catch (IOException)
                {
                    // 写日志失败不影响调用方
                }
                catch (UnauthorizedAccessException)
                {
                    // 同上
                }
            }
        }
    }
}

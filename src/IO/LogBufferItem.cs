/*
 * Holds one pending batch of log text for a single destination. It keeps the text gathered so far,
 * a line count, the moment the batch started and the dated file name it belongs to. It can also
 * report whether the batch has outlived a given number of seconds.
 */
using System;
using System.Text;

namespace LORDELIX.IO
{
    /// <summary>
    /// 表示日志文件的缓冲区数据项的类
    /// </summary>
    [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟")]
    internal class LogBufferItem
    {
        internal LogBufferItem()
        {
            Logs = new StringBuilder();
            Lines = 0;
            // CreateTime is set only here, so the timeout in IsTimeOut counts from when the batch
            // was created, not from its last write.
            CreateTime = DateTime.Now;
            LogFileFullName = "";
        }

        /// <summary>
        /// 日志集合或缓冲区
        /// </summary>
        internal StringBuilder Logs { get; set; }

        /// <summary>
        /// 日志行数
        /// </summary>
        internal int Lines { get; set; }

        /// <summary>
        /// 缓冲区创建的时间
        /// </summary>
        internal DateTime CreateTime { get; set; }

        /// <summary>
        /// 日志文件的路径和名称
        /// </summary>
        internal string LogFileFullName { get; set; }

        /// <summary>
        /// 指示日志缓冲区是否超时。
        /// </summary>
        /// <param name="seconds">超时秒数</param>
        /// <returns>日志缓冲区是否超时</returns>
        internal bool IsTimeOut(int seconds)
        {
            // The comparison is strict: with seconds 600, true comes only once more than 600
            // seconds have passed; with 0, any elapsed time above zero counts.
            if (((DateTime.Now - CreateTime).TotalSeconds > seconds))
            {
                return true;
            }
            return false;
        }
    }
}

using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
    /// <summary>
    /// 一个操作文本日志的类
    /// 该类支持智能缓冲机制
    /// 
    /// 以下情况TextFileLog.Write将直接写文件。
    /// 1、日志缓冲区为0（构造函数中设置,缓冲行数或缓冲超时秒数为0）
    /// 2、日志目录不存在
    /// 
    /// 以下情况，TextFileLog.Write将启用缓冲机制。
    /// 1、正常情况
    /// 
    /// 以下情况，TextFileLog.Write将强制写入一次缓冲区（即先缓冲再写入）
    /// 1、日志缓冲行数超限
    /// 3、日志缓冲超时（注：过每一次调用Write都会检查超时）
    /// 
    /// 以下情况TextFileLog.Write将先刷新再写入当前日志缓冲区。
    /// 1、日志文件名模式为以天为单位，但时域发生了变化，即第一天过渡到第2天了
    /// 2、日志名发生变化,即TextFileLog.Write调用时发现原来的名称变化了
    /// 
    /// 以下情况TextFileLog.DirectWrite将直接写文件。
    /// 
    /// 缓冲区会自动维护所有的日志文件缓冲区的内容，内存上限一般在5M字节左右（单台计算机的第一接口机约50-100个RBOS长链接），故使用时不必过度担心。
    /// </summary>
    [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "使该类支持智能缓冲机制。")]
    [LORDELIX.Reflection.CodeHistory("2006-7-30", "王伟")]
    public class TextFileLog
    {
        /// <summary>
        /// 静态构造函数，检查程序集是否被解锁
        /// </summary>
        static TextFileLog()
        {
            // The dictionary is set up before Check, but if Check throws, the class cannot be used
            // at all.
            logBufferDict = new Dictionary<string, LogBufferItem>();
            AssemblyWork.Check();
        }

        /// <summary>
        /// 初始化新的 TextFileLog 类的实例，指定文件名。
        /// </summary>
        /// <param name="fileFullName">文件的路径和名称</param>
        public TextFileLog(string fileFullName)
            : this(fileFullName, LogFileNameMode.UserDefined)
        {

        }

        /// <summary>
        /// 初始化新的 TextFileLog 类的实例，指定文件名以及该日志分文件的命名模式。
        /// </summary>
        /// <param name="fileFullName">文件的路径和名称</param>
        /// <param name="nameMode">文件名的模式</param>
        public TextFileLog(string fileFullName, LogFileNameMode nameMode)
            : this(fileFullName, nameMode, 1000, 600)
        {

        }

        private string  fileFullName = "";
/// <summary>
/// ： 日志缓冲区,此项为0时，日志将直接写文件
/// </summary>
        private int bufferLines = 1000; 

        /// <summary>
        /// 内存缓冲的时间，此项为0时，日志将直接写文件
        /// </summary>
        private int bufferSeconds = 600;

        /// <summary>
        /// 初始化新的 TextFileLog 类的实例，指定文件名,、日志切换模式、日志内存缓冲区大小和日志内存缓冲区内存最长维持的时间。
        /// 可以自动创建不存在日志文件路径并支持智能缓冲策略。
        /// </summary>
        /// <param name="fileFullName">文件的路径和名称</param>
        /// <param name="nameMode">文件名的模式</param>
        /// <param name="bufferLines">日志内存缓冲区大小，此项为0时，日志将直接写文件</param>
        /// <param name="bufferSeconds">日志内存缓冲区内存最长维持的时间，此项为0时，日志将直接写文件</param>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "新建该构造函数,使其可以自动创建不存在日志文件路径并支持智能缓冲策略。")]
        public TextFileLog(string fileFullName, LogFileNameMode nameMode, int bufferLines, int bufferSeconds)
        {
            // The name is trimmed and lowered, and it serves as the buffer key, so two logs that
            // differ only in case share one buffer.
            this.fileFullName = fileFullName.Trim().ToLower();
            this.nameMode = nameMode;
            // If either limit is zero or negative, both become 0. Write then flushes on every
            // call, since Lines >= 0 is always true.
            if ((bufferLines <= 0) || (bufferSeconds <= 0))
            {
                this.bufferLines = 0;
                this.bufferSeconds = 0;
            }
            else
            {
                this.bufferLines = bufferLines;
                this.bufferSeconds = bufferSeconds;
            }

            //以下操作保证日志文件的目录存在
            string lf = GetCurrentLogFile();
            lf = Path.GetDirectoryName(lf);
            if (!string.IsNullOrEmpty(lf) && !Directory.Exists(lf))
            {
                Directory.CreateDirectory(lf);
            }
        }

        private LogFileNameMode nameMode;

        /// <summary>
        /// 获取当前日志的文件全名称。
        /// </summary>
        /// <returns></returns>
        private string GetCurrentLogFile()
        {
            // The date stamp is appended directly after the given name, so "logs/app" in Day mode
            // gives "logs/app20240101.log" style names. UserDefined adds no extension.
            string lf = fileFullName;
            switch (nameMode)
            { 
                case LogFileNameMode.Year:
                    lf += DateTime.Now.ToString("yyyy")+".log";
                    break;
                case LogFileNameMode.Month:
                    lf += DateTime.Now.ToString("yyyyMM") + ".log";
                    break;
                case LogFileNameMode.Day:
                    lf += DateTime.Now.ToString("yyyyMMdd") + ".log";
                    break;
                case LogFileNameMode.Hour:
                    lf += DateTime.Now.ToString("yyyyMMddHH") + ".log";
                    break;
                case LogFileNameMode.Minute:
                    lf += DateTime.Now.ToString("yyyyMMddHHmm") + ".log";
                    break;
                case LogFileNameMode.UserDefined:
                    //不需要做任何操作
                    break;
            }
            return lf;
        }

        /// <summary>
        /// 日志缓冲集合
        /// </summary>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "建立。")]
        private static Dictionary<string, LogBufferItem> logBufferDict;

        /// <summary>
        /// 直接将日志记录写入到日志文件中，记录会附带时间信息
        /// </summary>
        /// <param name="log">要写入的日志的文本</param>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "建立。")]
        public void DirectWriteWithTime(string log)
        {
            //字符串构造器，实现记录时附带上时间信息
            StringBuilder logsField = new StringBuilder();
            logsField.Append("[");
            logsField.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            logsField.Append("] ");
            logsField.Append(log);
            DirectWrite(logsField.ToString());
        }


        /// <summary>
        /// 直接将日志记录写入到日志文件中
        /// </summary>
        /// <param name="log">要写入的日志的文本</param>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "建立。")]
        public void DirectWrite(string log)
        {
            // All instances share one static lock, so writes from different logs are serialised.
            lock (typeof(TextFileLog))
            {
                string fileFullName = GetCurrentLogFile();
                // The file name is worked out at write time, so the text goes to the file for the
                // current period.
                StreamWriter sw = new StreamWriter(fileFullName, true, Encoding.Default);
                sw.WriteLine(log);
                sw.Close();
            }
        }

        /// <summary>
        /// 将日志记录写入到日志缓冲区中，记录会附带时间信息,当日志缓冲区超限或缓冲机制故障时会自动写入日志文件。
        /// 当日志缓冲区超限或写的日志的时间到缓冲最长有效期时会自动调用DirectWrite进行写入。
        /// </summary>
        /// <param name="log">要写入的日志的文本</param>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "修改为支持日志缓冲区。")]
        public void WriteWithTime(string log)
        {
            //字符串构造器，实现记录时附带上时间信息
            StringBuilder logsField = new StringBuilder();
            logsField.Append("[");
            logsField.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            logsField.Append("] ");
            logsField.Append(log);
            Write(logsField.ToString());
        }

        /// <summary>
        /// 将日志记录写入到日志缓冲区中,当日志缓冲区超限或缓冲机制故障时会自动写入日志文件。
        /// 当日志缓冲区超限或写的日志的时间到缓冲最长有效期时会自动调用DirectWrite进行写入。
        /// </summary>
        /// <param name="log">要写入的日志的文本</param>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "修改为支持日志缓冲区。")]
        public void Write(string log)
        {
            lock (typeof(TextFileLog))
            {
                LogBufferItem lf;
                // The buffer is keyed by the base name, not the dated file name. When the period
                // or the name has changed, the old buffer is flushed to its own file first.
                if (logBufferDict.TryGetValue(fileFullName, out lf) && lf.LogFileFullName != GetCurrentLogFile())
                {
                    FlushBuffer();
                }
                if (!logBufferDict.TryGetValue(fileFullName, out lf))
                {
                    lf = new LogBufferItem();
                    lf.LogFileFullName = GetCurrentLogFile();
                    logBufferDict.Add(fileFullName, lf);
                }

                // A full or timed-out buffer is written together with the new line and then
                // dropped. The next Write starts a new buffer with a new creation time.
                if ((lf.Lines >= bufferLines) || (lf.IsTimeOut(bufferSeconds)))
                {
                    //写日志并弹出该日志
                    lf.Logs.Append(log);
                    DirectWrite(lf.Logs.ToString());
                    // Removing the entry means the LogFileFullName recorded at creation is
                    // refreshed on the next buffer.
                    logBufferDict.Remove(fileFullName);
                }
                else
                {
                    //放入日志缓冲区
                    lf.Logs.AppendLine(log);
                    lf.Lines++;
                }
            }
        }

        /// <summary>
        /// 刷新缓冲区
        /// </summary>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "建立。")]
        public void FlushBuffer()
        {
            lock (typeof(TextFileLog))
            {
                LogBufferItem lf;
                if (logBufferDict.TryGetValue(fileFullName, out lf))
                {
                    // The buffer goes to the file recorded when it was created. It always ends
                    // with a newline, and WriteLine adds another, so a flush leaves one blank line.
                    StreamWriter sw = new StreamWriter(lf.LogFileFullName, true, Encoding.Default);
                    sw.WriteLine(lf.Logs.ToString());
                    sw.Close();
                    logBufferDict.Remove(fileFullName);
                }
            }
        }

        /// <summary>
        /// 清空日志缓冲区
        /// </summary>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "建立。")]
        public void ClearBuffer()
        {
            lock (typeof(TextFileLog))
            {
                // The buffered lines are discarded without being written.
                logBufferDict.Remove(fileFullName);
            }
        }

        /// <summary>
        /// 系统关闭前手工刷新几乎所有日志缓存区
        /// </summary>
        [LORDELIX.Reflection.CodeHistory("2009-10-13", "王伟", "建立。")]
        public static void FlushAllBuffer()
        {
            lock (typeof(TextFileLog))
            {
                foreach (LogBufferItem lf in logBufferDict.Values)
                {
                    // This writes to the file name recorded when each buffer was created.
                    StreamWriter sw = new StreamWriter(lf.LogFileFullName, true, Encoding.Default);
                    sw.WriteLine(lf.Logs.ToString());
                    sw.Close();
                }
                logBufferDict.Clear();
            }
        }
    }
}

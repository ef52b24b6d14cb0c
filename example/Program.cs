/*
 * Walks through a few library features and prints each result: unlocks the library, checks an
 * email address, converts text to full width, saves and reloads a password-encrypted key-value XML
 * file in a temp folder, writes one timestamped log line and builds a SoftException from an error
 * code.
 */
using System;
using System.IO;
using System.Text;
using LORDELIX;
using LORDELIX.Algorithm;
using LORDELIX.IO;
using LORDELIX.Reflection;

// 示例程序也遵守NI的代码规范：程序集带版本说明，每个类型带代码历史。
[assembly: VersionReadme("1.0.0.0", "2026-12-13", "开发者", "NI.dll 的使用示例。")]

namespace Example
{
    /// <summary>
    /// NI.dll 的使用示例：解锁后使用几项功能并输出结果。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public static class Program
    {
        public static void Main()
        {
            // 调用者首先解锁，UnLock() 同时检查已加载程序集的代码规范。
            AssemblyWork.UnLock();
            Console.WriteLine("解锁：" + AssemblyWork.IsUnLock);

            Console.WriteLine("IsValidEmail(\"wang@example.com\")：" + SimpleRule.IsValidEmail("wang@example.com"));
            Console.WriteLine("ToSbc(\"NI 1.0\")：" + SimpleRule.ToSbc("NI 1.0"));

            string dir = Path.Combine(Path.GetTempPath(), "ni-example");
            // CreateDirectory does nothing when the folder already exists, so repeated runs reuse
            // it.
            Directory.CreateDirectory(dir);

            // 加密的键值XML：保存后用正确的密码读回，用错误的密码读取返回2。
            string xmlFile = Path.Combine(dir, "settings.xml");
            KeyValueXml xml = new KeyValueXml("示例密码");
            xml["数据库"] = "示例库";
            xml.SaveToXmlFile(xmlFile);
            KeyValueXml loaded = new KeyValueXml("示例密码");
            Console.WriteLine("KeyValueXml 读回：" + loaded.LoadFromXmlFile(xmlFile) + "，数据库 = " + loaded["数据库"]);
            // A third instance with a different password reads the same file to show the failing
            // return code.
            Console.WriteLine("KeyValueXml 错误密码：" + new KeyValueXml("错误密码").LoadFromXmlFile(xmlFile));

            // 文本日志：直接写入一行带时间的日志。
            string logFile = Path.Combine(dir, "example.log");
            // File.Delete does not throw for a missing file, and clearing the log first means the
            // read-back shows only this run's line.
            File.Delete(logFile);
            new TextFileLog(logFile).DirectWriteWithTime("示例日志");
            Console.WriteLine("日志：" + File.ReadAllText(logFile, Encoding.Default).Trim());

            // 由错误编码生成的异常。
            SoftException e = new SoftException(SoftError.InvalidParameter, "port", "端口必须大于0。");
            Console.WriteLine("SoftException：" + e.Message + "（" + e.MessageLevel + "）");
        }
    }
}

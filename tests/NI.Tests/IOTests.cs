/*
 * Exercises the LORDELIX IO classes against real files in a fresh temporary folder for each test.
 * It covers path helpers, copy and delete, downloads from a local HttpListener server, plain and
 * encrypted KeyValueXml files, and attribute-driven settings through KeyValueConfig for instance
 * and static members. It also covers SimpleConfigFile, buffered TextFileLog and ExcelBroker cell
 * names. The settings classes mark saved members with KeyValueConfig and give defaults inline or
 * through a static member of SettingDefaults. The time-zone test changes the process TZ variable
 * and restores it in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LORDELIX;
using LORDELIX.IO;
using LORDELIX.Reflection;
using Xunit;

namespace NI.Tests
{
    /// <summary>
    /// Title is the default that AppSettings names by type and member. The defaults test expects it
    /// when the file has no 标题 key.
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public static class SettingDefaults
    {
        public static string Title
        {
            get { return "默认标题"; }
        }
    }

    /// <summary>
    /// Only members marked with KeyValueConfig are saved, so NotSaved reads back as null after
    /// loading.
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class AppSettings : KeyValueConfigBase<AppSettings>
    {
        [KeyValueConfig]
        public string Name;

        /// <summary>
        /// 8080 is used when the file lacks the 端口 key, as the defaults test shows.
        /// </summary>
        [KeyValueConfig("端口", 8080)]
        public int Port;

        [KeyValueConfig("标题", typeof(SettingDefaults), "Title")]
        public string Title;

        /// <summary>
        /// Properties are handled as well as fields. The enum and DateTime members check non-string
        /// round trips.
        /// </summary>
        [KeyValueConfig]
        public LogFileNameMode Mode { get; set; }

        [KeyValueConfig]
        public DateTime Start { get; set; }

        [KeyValueConfig]
        public double Rate;

        public string NotSaved;
    }

    /// <summary>
    /// The static counterpart of AppSettings, saved and loaded through StaticSettings' own static
    /// methods or through KeyValueConfig with the type.
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class StaticSettings : KeyValueConfigStaticBaseT<StaticSettings>
    {
        /// <summary>
        /// A private static field is saved too. The test reaches it only through the Service
        /// property.
        /// </summary>
        [KeyValueConfig("服务")]
        private static string service;

        [KeyValueConfig]
        public static bool Enabled;

        public static string Service
        {
            get { return service; }
            set { service = value; }
        }
    }

    /// <summary>
    /// 测试自己在 127.0.0.1 上运行的HTTP服务器，提供 /file.txt(带Last-Modified，支持If-Modified-Since)，其他路径返回404。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    internal sealed class FileServer : IDisposable
    {
        /// <summary>
        /// Whole seconds in UTC, so the one-second-precision Last-Modified header compares equal to
        /// this value after a download.
        /// </summary>
        public static readonly DateTime LastModified = new DateTime(2011, 6, 16, 8, 30, 0, DateTimeKind.Utc);
        public static readonly byte[] Body = Encoding.UTF8.GetBytes("服务器上的文件");
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public FileServer()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped just before
            // HttpListener registers that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread lets the test process exit even while GetContext is still
            // blocking.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Dispose closes the listener, which makes GetContext throw. The catch then
                    // ends the loop and the thread.
                    context = listener.GetContext();
                }
                catch
                {
                    return;
                }
                HttpListenerResponse response = context.Response;
                // The header is parsed as UTC. A time equal to or after LastModified gives 304
                // with no body, and an earlier one gets the full file.
                string since = context.Request.Headers["If-Modified-Since"];
                if (context.Request.Url.AbsolutePath != "/file.txt")
                {
                    response.StatusCode = 404;
                }
                else if (since != null && DateTime.Parse(since, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) >= LastModified)
                {
                    response.StatusCode = 304;
                }
                else
                {
                    // "R" writes the RFC 1123 GMT date format that HTTP date headers use.
                    response.AddHeader("Last-Modified", LastModified.ToString("R"));
                    response.ContentLength64 = Body.Length;
                    // A HEAD request gets the headers, including the length, but no body.
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        response.OutputStream.Write(Body, 0, Body.Length);
                    }
                }
                // Close sends the response for every branch, including 404 and 304.
                response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// 路径、文件、Web文件、键值XML、配置、日志和Excel代理。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class IOTests
    {
        private readonly string dir;

        /// <summary>
        /// xUnit creates a new instance for each test method, so every test gets its own folder.
        /// The "N" format gives 32 hex digits with no dashes.
        /// </summary>
        public IOTests()
        {
            // Unlocks the library before any use, as the example program does.
            AssemblyWork.UnLock(false);
            dir = Path.Combine(Path.GetTempPath(), "ni-io-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        [Fact]
        public void PathsGetOneTrailingSlash()
        {
            // One trailing separator is added when missing and is not doubled when present.
            Assert.Equal(@"C:\a\", DirectoryFile.GetValidPath(@"C:\a"));
            Assert.Equal(@"C:\a\", DirectoryFile.GetBackslashPath(@"C:\a\"));
            Assert.Equal("/srv/a/", DirectoryFile.GetSolidusPath("/srv/a"));
            Assert.Equal("/srv/a/", DirectoryFile.GetSolidusPath("/srv/a/"));
            // All trailing separators are removed, both backslashes and forward slashes.
            Assert.Equal(@"C:\a", DirectoryFile.GetNoBiasPath(@"C:\a\/"));
        }

        [Fact]
        public void FilesAreCopiedAndDeletedEvenWhenReadOnly()
        {
            string source = Path.Combine(dir, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
            // The file is made read-only so the copy and delete helpers are checked on such files.
            File.SetAttributes(Path.Combine(source, "a.txt"), FileAttributes.ReadOnly);

            Assert.Equal(3, DirectoryFile.GetFileSize(Path.Combine(source, "a.txt")));
            // A missing file reports size 0 instead of throwing.
            Assert.Equal(0, DirectoryFile.GetFileSize(Path.Combine(source, "none.txt")));

            string copy = Path.Combine(dir, "copy");
            DirectoryFile.CopyDirectoryFull(source, copy);
            Assert.Equal("b", File.ReadAllText(Path.Combine(copy, "sub", "b.txt")));

            string single = Path.Combine(dir, "new", "deep", "a.txt");
            // The missing folders new and deep are created for the target.
            DirectoryFile.CopyFile(Path.Combine(source, "a.txt"), single);
            Assert.Equal("abc", File.ReadAllText(single));

            string exclusive = Path.Combine(dir, "exclusive.txt");
            File.SetLastWriteTime(Path.Combine(source, "sub", "b.txt"), new DateTime(2011, 5, 18, 9, 0, 0));
            DirectoryFile.ExclusiveCopyFile(Path.Combine(source, "sub", "b.txt"), exclusive);
            Assert.Equal("b", File.ReadAllText(exclusive));
            // The source's last write time is carried over to the copy.
            Assert.Equal(new DateTime(2011, 5, 18, 9, 0, 0), File.GetLastWriteTime(exclusive));

            DirectoryFile.HardDeleteFile(single);
            Assert.False(File.Exists(single));
            DirectoryFile.HardDelDirectory(source);
            Assert.False(Directory.Exists(source));
            // Deleting a folder that is already gone does not throw.
            DirectoryFile.HardDelDirectory(source);
        }

        [Fact]
        public void WebFilesAreDownloadedAndCheckedForChanges()
        {
            using (FileServer server = new FileServer())
            {
                string file = dir + @"\file.txt";
                File.WriteAllText(file, "旧内容");
                // The existing local content is replaced by the server's body, and the file time
                // is set to the server's Last-Modified.
                DirectoryFile.DownloadFile2(server.Url + "file.txt", file);
                Assert.Equal(FileServer.Body, File.ReadAllBytes(file));
                Assert.Equal(FileServer.LastModified, File.GetLastWriteTimeUtc(file));

                // After the download the file time equals Last-Modified, so no change is reported.
                // A time one day earlier is older than the server copy.
                Assert.False(DirectoryFile.CheckLastModify2(server.Url + "file.txt", File.GetLastWriteTime(file)));
                Assert.True(DirectoryFile.CheckLastModify2(server.Url + "file.txt", File.GetLastWriteTime(file).AddDays(-1)));

                // A 404 surfaces as SoftException wrapping the WebException, whose response
                // carries the status code.
                SoftException missing = Assert.Throws<SoftException>(() => DirectoryFile.CheckLastModify2(server.Url + "none.txt", DateTime.Now));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)((WebException)missing.InnerException).Response).StatusCode);
                Assert.Equal("文件下载失败!", Assert.Throws<SoftException>(() => DirectoryFile.DownloadFile2(server.Url + "none.txt", dir + @"\none.txt")).Message);
            }
        }

        [Fact]
        public void KeyValueXmlSavesAndLoadsPlainAndEncrypted()
        {
            string plainFile = Path.Combine(dir, "plain.xml");
            KeyValueXml plain = new KeyValueXml();
            // Surrounding spaces in the value are trimmed, so the reload returns "示例库".
            plain["数据库"] = " 示例库 ";
            Assert.True(plain.ContainsKey("数据库"));
            plain.SaveToXmlFile(plainFile);
            // The saved file's bytes read correctly as code page 936.
            Assert.Contains("示例库", Encoding.GetEncoding(936).GetString(File.ReadAllBytes(plainFile)));

            KeyValueXml loaded = new KeyValueXml();
            Assert.Equal(0, loaded.LoadFromXmlFile(plainFile));
            Assert.Equal("示例库", loaded["数据库"]);
            // A missing key reads as "" and does not add the key.
            Assert.Equal("", loaded["没有"]);
            Assert.False(loaded.ContainsKey("没有"));

            string secretFile = Path.Combine(dir, "secret.xml");
            KeyValueXml secret = new KeyValueXml("密码");
            secret["Server"] = "db01";
            secret.SaveToXmlFile(secretFile);
            // With a password, the value does not appear as plain text in the file.
            Assert.DoesNotContain("db01", Encoding.GetEncoding(936).GetString(File.ReadAllBytes(secretFile)));

            KeyValueXml reader = new KeyValueXml("密码");
            Assert.Equal(0, reader.LoadFromXmlFile(secretFile));
            // Key lookup ignores case, so "server" finds "Server".
            Assert.Equal("db01", reader["server"]);
            // The return codes are 0 when loaded, 1 when the file is missing and 2 when an
            // encrypted file is read with a wrong password or with none.
            Assert.Equal(2, new KeyValueXml("错误").LoadFromXmlFile(secretFile));
            Assert.Equal(2, new KeyValueXml().LoadFromXmlFile(secretFile));
            Assert.Equal(1, new KeyValueXml("密码").LoadFromXmlFile(Path.Combine(dir, "none.xml")));
        }

        [Fact]
        public void KeyValueConfigSavesAndLoadsAnInstance()
        {
            string file = Path.Combine(dir, "settings.xml");
            // Start carries 500 ms and Rate is 0.1, so the round trip must keep sub-second time
            // and exact double values.
            AppSettings saved = new AppSettings { Name = "主站", Port = 81, Title = "标题", Mode = LogFileNameMode.Day, Start = new DateTime(2011, 3, 14, 8, 0, 0, 500), Rate = 0.1, NotSaved = "x" };
            Assert.True(saved.SaveToFile(file, "密码"));

            AppSettings loaded = new AppSettings();
            Assert.True(loaded.LoadFromFile(file, "密码"));
            Assert.Equal("主站", loaded.Name);
            Assert.Equal(81, loaded.Port);
            Assert.Equal("标题", loaded.Title);
            Assert.Equal(LogFileNameMode.Day, loaded.Mode);
            Assert.Equal(saved.Start, loaded.Start);
            Assert.Equal(0.1, loaded.Rate);
            Assert.Null(loaded.NotSaved);
            // A wrong password makes the load return false instead of throwing.
            Assert.False(loaded.LoadFromFile(file, "错误"));
            // Instance returns one shared object on every access.
            Assert.Same(AppSettings.Instance, AppSettings.Instance);
        }

        [Fact]
        public void KeyValueConfigFillsDefaultsAndSkipsBadValues()
        {
            string file = Path.Combine(dir, "partial.xml");
            KeyValueXml xml = new KeyValueXml();
            xml["Name"] = "备用";
            // A non-numeric Rate cannot be converted to double.
            xml["Rate"] = "不是数字";
            xml.SaveToXmlFile(file);

            AppSettings loaded = new AppSettings { Rate = 2 };
            // The load still succeeds. The bad Rate is skipped and keeps its preset 2, and missing
            // keys get their declared defaults.
            Assert.True(KeyValueConfig.LoadFromFile(file, loaded, ""));
            Assert.Equal("备用", loaded.Name);
            Assert.Equal(8080, loaded.Port);
            Assert.Equal("默认标题", loaded.Title);
            Assert.Equal(2, loaded.Rate);

            Assert.False(KeyValueConfig.LoadFromFile(Path.Combine(dir, "none.xml"), loaded, ""));
            // An object of type Device makes both calls return false rather than throw.
            Assert.False(KeyValueConfig.LoadFromFile(file, new Device(), ""));
            Assert.False(KeyValueConfig.SaveToFile(file, new Device(), ""));
        }

        [Fact]
        public void KeyValueConfigSavesAndLoadsStaticMembers()
        {
            string file = Path.Combine(dir, "static.xml");
            // Setting through the property writes the private attributed field.
            StaticSettings.Service = "打印服务";
            StaticSettings.Enabled = true;
            Assert.True(StaticSettings.SaveToFile(file, ""));
            // Values are cleared so the following load must restore them from the file.
            StaticSettings.Service = null;
            StaticSettings.Enabled = false;
            Assert.True(StaticSettings.LoadFromFile(file, ""));
            Assert.Equal("打印服务", StaticSettings.Service);
            Assert.True(StaticSettings.Enabled);
            // The Type overload with a password works on the same static members.
            Assert.True(KeyValueConfig.SaveToFile(file, typeof(StaticSettings), "密码"));
            Assert.True(KeyValueConfig.LoadFromFile(file, typeof(StaticSettings), "密码"));
        }

        [Fact]
        public void SimpleConfigFileSetsReadsAndDeletesLines()
        {
            foreach (bool encrypted in new[] { false, true })
            {
                string file = Path.Combine(dir, "app" + encrypted + ".cfg");
                SimpleConfigFile config = new SimpleConfigFile(file, encrypted);
                // SetParameter writes the file immediately, which the line count below relies on.
                config.SetParameter("Port", "80", "网页端口");
                config.SetParameter("名称", "示例", "");
                // "port" replaces "Port" because names ignore case, so the file holds one line per
                // parameter, two in all.
                config.SetParameter("port", "8080", "新端口");

                Assert.Equal(2, File.ReadAllLines(file, Encoding.Default).Length);
                // In encrypted mode the value does not appear in the file text.
                Assert.Equal(!encrypted, File.ReadAllText(file, Encoding.Default).Contains("8080"));
                // The lookup name is trimmed and matched without regard to case.
                Assert.Equal("8080", config.GetParameterValue(" PORT "));
                Assert.Equal("新端口", config.GetParameterRemark("Port"));
                Assert.Equal("示例", config.GetParameterValue("名称"));
                Assert.Equal("", config.GetParameterValue("没有"));

                config.DelParameter("Port");
                Assert.Equal("", config.GetParameterValue("Port"));
                // A new instance reads the file, which shows that the deletion was saved and the
                // other parameter kept.
                Assert.Equal("示例", new SimpleConfigFile(file, encrypted).GetParameterValue("名称"));
            }
            // A missing file gives "" for the remark instead of throwing.
            Assert.Equal("", new SimpleConfigFile(Path.Combine(dir, "none.cfg")).GetParameterRemark("Port"));
        }

        /// <summary>
        /// A log that has not been flushed yet may have no file, which reads as "".
        /// </summary>
        private static string ReadLog(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file, Encoding.Default) : "";
        }

        [Fact]
        public void TextFileLogBuffersByLinesAndSeconds()
        {
            string byLines = Path.Combine(dir, "lines.log");
            // Lines are flushed once more than 2 are buffered. The 600-second limit keeps time out
            // of this check.
            TextFileLog log = new TextFileLog(byLines, LogFileNameMode.UserDefined, 2, 600);
            log.Write("一");
            log.Write("二");
            Assert.Equal("", ReadLog(byLines));
            // The third line exceeds the limit, and all three are written in order.
            log.Write("三");
            Assert.Equal("一\n二\n三\n", ReadLog(byLines).Replace("\r", ""));

            string bySeconds = Path.Combine(dir, "seconds.log");
            // A 1000-line limit with a 1-second limit: after 1.1 s the next write flushes both
            // lines.
            TextFileLog timed = new TextFileLog(bySeconds, LogFileNameMode.UserDefined, 1000, 1);
            timed.WriteWithTime("早");
            Thread.Sleep(1100);
            timed.Write("晚");
            // WriteWithTime prefixes the line with "[yyyy-MM-dd HH:mm:ss] ".
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] 早\r?\n晚\r?\n$", ReadLog(bySeconds));

            string direct = Path.Combine(dir, "direct.log");
            // A 0-line limit writes at once, and DirectWriteWithTime appends after it without
            // buffering.
            new TextFileLog(direct, LogFileNameMode.UserDefined, 0, 600).Write("立即");
            new TextFileLog(direct).DirectWriteWithTime("直接");
            Assert.Matches(@"^立即\r?\n\[.{19}\] 直接\r?\n$", ReadLog(direct));
        }

        [Fact]
        public void TextFileLogFlushesAndClearsBuffers()
        {
            string first = Path.Combine(dir, "first.log");
            string second = Path.Combine(dir, "second.log");
            TextFileLog a = new TextFileLog(first);
            TextFileLog b = new TextFileLog(second);
            a.Write("甲");
            // ClearBuffer discards the pending line, so the flush writes nothing.
            a.ClearBuffer();
            a.FlushBuffer();
            Assert.Equal("", ReadLog(first));

            a.Write("乙");
            a.FlushBuffer();
            Assert.Equal("乙", ReadLog(first).Trim());

            a.Write("丙");
            b.Write("丁");
            // FlushAllBuffer flushes the buffers of both instances, not just one.
            TextFileLog.FlushAllBuffer();
            // 乙 stays in the file and 丙 follows after an empty line.
            Assert.Equal("乙\n\n丙", ReadLog(first).Replace("\r", "").Trim());
            Assert.Equal("丁", ReadLog(second).Trim());
        }

        [Fact]
        public void TextFileLogNamesFilesByPeriod()
        {
            string logs = Path.Combine(dir, "logs", "app");
            // Day mode appends yyyyMMdd and ".log" to the base path, and Month mode appends
            // yyyyMM.
            new TextFileLog(logs, LogFileNameMode.Day).DirectWrite("按天");
            new TextFileLog(logs, LogFileNameMode.Month).DirectWrite("按月");
            Assert.Equal("按天", ReadLog(logs + DateTime.Now.ToString("yyyyMMdd") + ".log").Trim());
            Assert.Equal("按月", ReadLog(logs + DateTime.Now.ToString("yyyyMM") + ".log").Trim());

            // 换一个相差 26 小时的时区，本地日期必然变了：前一天缓冲的行写入前一天的文件。
            string zone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                // Etc/GMT+12 is UTC−12 because Etc zone names invert the sign. Pacific/Kiritimati
                // is UTC+14.
                SetTimeZone("Etc/GMT+12");
                string days = Path.Combine(dir, "logs", "days");
                // The file name is computed while the first zone is in effect.
                string yesterday = days + DateTime.Now.ToString("yyyyMMdd") + ".log";
                TextFileLog daily = new TextFileLog(days, LogFileNameMode.Day);
                daily.Write("前一天");
                SetTimeZone("Pacific/Kiritimati");
                daily.Write("后一天");
                // The buffered lines go to the file for the date each was written, not the date of
                // the flush.
                daily.FlushBuffer();
                Assert.Equal("前一天", ReadLog(yesterday).Trim());
                Assert.Equal("后一天", ReadLog(days + DateTime.Now.ToString("yyyyMMdd") + ".log").Trim());
            }
            finally
            {
                // Restores the original TZ. A null value removes the variable.
                SetTimeZone(zone);
            }
        }

        private static void SetTimeZone(string zone)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            // TimeZoneInfo caches the local zone. Clearing the cache makes DateTime.Now use the
            // new TZ.
            TimeZoneInfo.ClearCachedData();
        }

        [Fact]
        public void ExcelCellNamesAreParsedAndRefusedBeforeExcel()
        {
            int row, col;
            // The name is trimmed and read without regard to case. Row 5, and D is column 4.
            Assert.True(ExcelBroker.TryGetCellRowColNum(" d5 ", out row, out col));
            Assert.Equal(new[] { 5, 4 }, new[] { row, col });
            Assert.True(ExcelBroker.TryGetCellRowColNum("AB12", out row, out col));
            // AB is 1 × 26 + 2 = 28.
            Assert.Equal(new[] { 12, 28 }, new[] { row, col });
            // IV is 9 × 26 + 22 = 256, the last accepted column. IW would be 257 and is rejected.
            Assert.True(ExcelBroker.TryGetCellRowColNum("IV1", out row, out col));
            Assert.False(ExcelBroker.TryGetCellRowColNum("IW1", out row, out col));
            // A name needs letters followed by a row number, with at most two letters.
            Assert.False(ExcelBroker.TryGetCellRowColNum("A", out row, out col));
            Assert.False(ExcelBroker.TryGetCellRowColNum("5D", out row, out col));
            Assert.False(ExcelBroker.TryGetCellRowColNum("ABC1", out row, out col));

            Assert.Equal("D5", ExcelBroker.GetCellName(5, 4));
            // AA is 27 and AZ is 52, which shows the carry into the second letter.
            Assert.Equal("AA1", ExcelBroker.GetCellName(1, 27));
            Assert.Equal("AZ1", ExcelBroker.GetCellName(1, 52));
            Assert.Equal("IV1", ExcelBroker.GetCellName(1, 256));
            // A column above 256 or a row of 0 throws SoftException.
            Assert.Throws<SoftException>(() => ExcelBroker.GetCellName(1, 257));
            Assert.Throws<SoftException>(() => ExcelBroker.GetCellName(0, 1));

            using (ExcelBroker excel = new ExcelBroker())
            {
                // A malformed cell name is refused with this message before any workbook is open.
                Assert.Equal("单元格名称参数cellName的值 1A 格式不正确。", Assert.Throws<SoftException>(() => excel.SetCellValue("1A", 1)).Message);
                // A blank file name opens nothing, so the file name, Opened and Version stay
                // empty.
                excel.Open(" ");
                Assert.Equal("", excel.OpenedExcelFile);
                Assert.False(excel.Opened);
                Assert.Equal("", excel.Version);
            }
        }
    }
}

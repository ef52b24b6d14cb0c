/*
 * Tests the reflection services of NI. These include the process-wide assembly lock and the
 * code-standard check it runs, queries over assembly, version and history attributes, and type
 * lookup and dynamic subclassing. They also include plugin discovery in a file or folder, coded
 * messages and exceptions, and the Nonsupport and MustInput markers. Tests that need a fresh lock
 * state or a deliberately broken assembly run a static callback in a new application domain and
 * read back a string result. The small types declared here are the fixtures those queries are run
 * against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using LORDELIX;
using LORDELIX.Algorithm;
using LORDELIX.IO;
using LORDELIX.Reflection;
using Xunit;

// 测试程序集也遵守NI的代码规范，所以能在只加载它与NI的新应用程序域中通过 CheckCodeReadme。
[assembly: VersionReadme("1.0.0.0", "2026-12-13", "开发者", "NI.dll 的测试。")]
// 程序集锁是进程级的，锁定的测试不能与其他测试并行。
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NI.Tests
{
    /// <summary>
    /// Each member tests one formatting rule of Messages: an explicit level, no message at all,
    /// reordered placeholders, and a format specifier with escaped braces.
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public enum TestMessage
    {
        [Message("{0} 与 {1}", MessageLevel.Warning)]
        Pair,
        /// <summary>
        /// Has no Message attribute, so GetMessage returns the standard no-message text and
        /// GetLevel returns Unclassified.
        /// </summary>
        NoMessage,
        /// <summary>
        /// Placeholders are used out of order, so arguments "a", "b" format as "b 在 a 前".
        /// </summary>
        [Message("{1} 在 {0} 前")]
        Reversed,
        /// <summary>
        /// The doubled braces survive as a literal "{1}", so 3.5 formats as "3.50 元 {1}".
        /// </summary>
        [Message("{0:N2} 元 {{1}}")]
        Price,
    }

    [CodeHistory("2026-12-13", "开发者")]
    public interface IPlugin
    {
        string Name { get; }
    }

    [CodeHistory("2026-12-13", "开发者")]
    public abstract class PluginBase
    {
    }

    /// <summary>
    /// Abstract, so plugin searches that only find types return it, while searches that create
    /// objects skip it.
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public abstract class AbstractPlugin : PluginBase, IPlugin
    {
        public abstract string Name { get; }
    }

    /// <summary>
    /// The only concrete class here that derives from PluginBase and implements IPlugin, so every
    /// search that creates objects finds just this one.
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class FirstPlugin : PluginBase, IPlugin
    {
        public string Name { get { return "first"; } }
    }

    [CodeHistory("2026-12-13", "开发者")]
    public class Device
    {
        /// <summary>
        /// Carries both MustInput and its own code history, which is why GetCodeHistorys on Device
        /// returns two entries: one for the class and one for this field.
        /// </summary>
        [MustInput]
        [CodeHistory("2026-12-13", "开发者", "成员的代码历史。")]
        public string Code;

        [Nonsupport("暂不支持串口。")]
        public int Port { get; set; }

        public string Remark { get; set; }

        public void Open()
        {
        }

        /// <summary>
        /// Both Send overloads carry Nonsupport, so a lookup by the name "Send" alone reports the
        /// member as suspended.
        /// </summary>
        [Nonsupport("暂不支持发送数字。")]
        public void Send(int value)
        {
        }

        [Nonsupport("暂不支持发送文本。")]
        public void Send(string text)
        {
        }
    }

    /// <summary>
    /// 程序集锁、代码规范检查、程序集查询、类型查找、插件发现、消息及不支持的成员。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class ReflectionTests
    {
        public ReflectionTests()
        {
            AssemblyWork.UnLock(false);
        }

        /// <summary>
        /// 在新的应用程序域中运行 callback，返回它用 SetData("result") 留下的结果。
        /// </summary>
        private static string RunInNewDomain(CrossAppDomainDelegate callback, string rule)
        {
            // The new domain copies the current domain's setup, so it can load the test assembly
            // and NI from the same base directory.
            AppDomain domain = AppDomain.CreateDomain("check", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("rule", rule);
                domain.DoCallBack(callback);
                // Results come back as strings through domain data, because only the callback's
                // side effects cross the domain boundary.
                return (string)domain.GetData("result");
            }
            finally
            {
                // Unloading in finally discards the domain, together with any dynamic assembly and
                // lock state the callback created, even when DoCallBack throws.
                AppDomain.Unload(domain);
            }
        }

        private static CustomAttributeBuilder Attr(Type type, params string[] args)
        {
            // Picks the constructor whose parameters are all strings and match the argument count,
            // so three arguments select the three-string constructor.
            return new CustomAttributeBuilder(type.GetConstructor(args.Select(a => typeof(string)).ToArray()), args);
        }

        /// <summary>
        /// 在新域中加入一个违反指定规则的程序集，再像调用者一样解锁(同时检查代码规范)。
        /// </summary>
        private static void UnLockWithBrokenAssembly()
        {
            string rule = (string)AppDomain.CurrentDomain.GetData("rule");
            // An empty rule adds no assembly, giving the baseline case in which UnLock succeeds.
            if (rule != "")
            {
                AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(
                    new AssemblyName("Broken") { Version = new Version(1, 0, 0, 0) }, AssemblyBuilderAccess.Run);
                // The attribute is only recorded here and its constructor is not run, so a bad
                // version or date only fails later, when UnLock reads the attributes back.
                if (rule != "no readme")
                {
                    ab.SetCustomAttribute(Attr(typeof(VersionReadmeAttribute), rule == "old readme" ? "0.9" : "1.0.0.0", rule == "bad date" ? "not a date" : "2026-12-13", "x"));
                }
                // An application version with no matching application readme is its own violation.
                if (rule == "app without readme")
                {
                    ab.SetCustomAttribute(Attr(typeof(ApplicationVersionAttribute), "2.0", "示例"));
                }
                TypeBuilder tb = ab.DefineDynamicModule("Broken").DefineType("Broken.Type", TypeAttributes.Public);
                if (rule != "no history")
                {
                    tb.SetCustomAttribute(Attr(typeof(CodeHistoryAttribute), "2026-12-13", "x"));
                }
                // The type must be created before UnLock runs, or its missing history would not be
                // visible to the check.
                tb.CreateType();
            }
            try
            {
                AssemblyWork.UnLock();
                // Exceptions are turned into their messages so the test in the parent domain can
                // match on text.
                AppDomain.CurrentDomain.SetData("result", "ok");
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("result", e.Message);
            }
        }

        [Theory]
        [InlineData("", "ok")]
        [InlineData("no readme", "没有一个程序集版本说明属性")]
        [InlineData("old readme", "最后说明的版本却是 0.9")]
        [InlineData("bad date", "程序集版本说明信息的内容有错误")]
        [InlineData("app without readme", "没有一个应用软件版本说明属性")]
        [InlineData("no history", "类 Broken.Type 中没有一个代码修改历史信息属性")]
        public void UnLockChecksTheCodeStandardOfFamilyAssemblies(string rule, string expected)
        {
            Assert.Contains(expected, RunInNewDomain(UnLockWithBrokenAssembly, rule));
        }

        private static void TouchGuardedTypesWhileLocked()
        {
            // Five types whose static constructors check the lock; in a domain that was never
            // unlocked, each touch should fail during type initialisation.
            Action[] touches =
            {
                () => Messages.GetLevel(SoftError.Unknown),
                () => new KeyValueXml(),
                () => KeyValueConfig.LoadFromFile("none.xml", typeof(Device), ""),
                () => new TextFileLog("none.log"),
                () => NonsupportExplain.IsSuspensory(typeof(Device), "Port"),
            };
            List<string> refusals = new List<string>();
            foreach (Action touch in touches)
            {
                try
                {
                    touch();
                }
                catch (TypeInitializationException e)
                {
                    // The lock refusal is the inner SoftException, so the base exception's message
                    // is recorded and not the wrapper's.
                    refusals.Add(e.GetBaseException().Message);
                }
            }
            // Distinct messages followed by the count: a single message ending in 5 means all five
            // types refused, and for the same reason.
            AppDomain.CurrentDomain.SetData("result", string.Join("|", refusals.Distinct()) + "|" + refusals.Count);
        }

        [Fact]
        public void LockedAssemblyRefusesCheckAndGuardedTypes()
        {
            // Running Messages' static constructor while still unlocked keeps it usable; a type
            // initialiser that failed under the lock would keep failing in this domain.
            Messages.GetLevel(SoftError.Unknown);
            AssemblyWork.Lock();
            try
            {
                Assert.False(AssemblyWork.IsUnLock);
                SoftException e = Assert.Throws<SoftException>(() => AssemblyWork.Check());
                Assert.Equal("程序集处于锁定状态,无法加载服务.", e.Message);
            }
            finally
            {
                // Unlocking in finally keeps a failed assertion from leaving the lock on for the
                // tests that follow.
                AssemblyWork.UnLock(false);
            }
            Assert.True(AssemblyWork.IsUnLock);
            AssemblyWork.Check();

            // 在从未解锁的新域中，每个在静态构造函数中检查锁的类型都拒绝服务。
            Assert.Equal("程序集处于锁定状态,无法加载服务.|5", RunInNewDomain(TouchGuardedTypesWhileLocked, null));
        }

        [Fact]
        public void CallerWithAnotherPublicKeyTokenIsRefused()
        {
            // Array.ForEach 在 mscorlib 中调用 UnLock(bool)，其公钥符号与 NI 不同。
            Array.ForEach(new[] { false }, AssemblyWork.UnLock);
            // The refused call does more than leave the state alone: the constructor had unlocked,
            // yet the assembly now reads as locked.
            Assert.False(AssemblyWork.IsUnLock);
            AssemblyWork.UnLock(false);
            Assert.True(AssemblyWork.IsUnLock);
        }

        [Fact]
        public void MessagesFormatCodedTexts()
        {
            Assert.Equal("参数 x 值无效或不符合要求。y", Messages.GetMessage(SoftError.InvalidParameter, "x", "y"));
            // Too few arguments for the message's format return a fixed error text instead of
            // throwing.
            Assert.Equal("对不起，消息或提示文本的格式或参数个数不正确。", Messages.GetMessage(SoftError.InvalidParameter, "x"));
            Assert.Equal("对不起，没有相应的消息或提示文本。", Messages.GetMessage(TestMessage.NoMessage));
            Assert.Equal("a 与 b", Messages.GetMessage(TestMessage.Pair, "a", "b"));
            Assert.Equal("b 在 a 前", Messages.GetMessage(TestMessage.Reversed, "a", "b"));
            Assert.Equal("3.50 元 {1}", Messages.GetMessage(TestMessage.Price, 3.5));
            Assert.Equal(MessageLevel.Warning, Messages.GetLevel(TestMessage.Pair));
            Assert.Equal(MessageLevel.Unclassified, Messages.GetLevel(TestMessage.NoMessage));
            Messages.ExtractMessages(typeof(SoftError));
            // Extracting SoftError's messages again explicitly still leaves Unknown at
            // Unclassified.
            Assert.Equal(MessageLevel.Unclassified, Messages.GetLevel(SoftError.Unknown));
        }

        [Fact]
        public void SoftExceptionsCarryTheirCodeAndOrigin()
        {
            SoftException coded = new SoftException(SoftError.NullParameter, "name");
            Assert.Equal("参数 name 是null值 (在这里不允许该参数为null值)。", coded.Message);
            Assert.Equal(SoftError.NullParameter, coded.Error);
            Assert.Equal(MessageLevel.Error, coded.MessageLevel);

            SoftException formatted = new SoftException("第{0}行出错", 3);
            Assert.Equal("第3行出错", formatted.Message);
            // An exception built from a bare format string is classed as a developer error.
            Assert.Equal(SoftError.DeveloperError, formatted.Error);

            InvalidOperationException origin = new InvalidOperationException("内部");
            SoftException wrapped = new SoftException(origin, SoftError.InvalidValue, "端口", "超出范围");
            Assert.Same(origin, wrapped.InnerException);
            Assert.Equal("端口 值无效。 超出范围", wrapped.Message);
            Assert.Same(origin, new SoftException(origin, "文件{0}", "a").InnerException);
            // ToString prefixes the message with "异常: ", unlike Message.
            Assert.StartsWith("异常: 端口 值无效。", wrapped.ToString());
        }

        [Fact]
        public void AssemblyQueriesFindNiAndItsReadmes()
        {
            Assembly ni = typeof(AssemblyWork).Assembly;
            Assert.Contains(ni, AssemblyWork.GetAssemblys());
            Assert.Contains(ni, AssemblyWork.GetDHAssemblys());
            // The core library is an assembly but not one of the DH assemblies; only assemblies of
            // the NI family count.
            Assert.DoesNotContain(typeof(object).Assembly, AssemblyWork.GetDHAssemblys());
            Assert.True(AssemblyWork.IsDHAssembly(ni));
            Assert.False(AssemblyWork.IsDHAssembly(typeof(object).Assembly));

            VersionReadmeAttribute[] readmes = AssemblyWork.GetVersionReadmes(ni);
            // Readmes come back sorted by version, so the last one must match the assembly's own
            // version number.
            Assert.Equal(ni.GetName().Version.ToString(), readmes[readmes.Length - 1].Version);

            CodeHistoryAttribute[] histories = AssemblyWork.GetCodeHistorys(typeof(Device));
            Assert.Equal(2, histories.Length);
            Assert.Contains(histories, h => h.MemberInfo == typeof(Device));
            Assert.Contains(histories, h => h.MemberInfo.Name == "Code" && h.Description == "成员的代码历史。");
            // NI has no application version attribute, so both application queries come back empty
            // rather than throwing.
            Assert.Null(AssemblyWork.GetAppVersion(ni));
            Assert.Empty(AssemblyWork.GetAppVersionReadmes(ni));
        }

        [Fact]
        public void ApplicationVersionIsReadFromTheAppAssembly()
        {
            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("App"), AssemblyBuilderAccess.Run);
            ab.SetCustomAttribute(Attr(typeof(VersionReadmeAttribute), "0.0.0.0", "2026-12-13", "x"));
            ab.SetCustomAttribute(Attr(typeof(ApplicationVersionAttribute), "2.1", "示例系统"));
            ab.SetCustomAttribute(Attr(typeof(AppVersionReadmeAttribute), "2.1", "2026-12-1", "x"));
            ab.SetCustomAttribute(Attr(typeof(AppVersionReadmeAttribute), "2.0", "2026-11-1", "x"));

            // The dynamic assembly is the only one carrying an application version, so it becomes
            // the application assembly for the rest of this domain.
            Assert.Same(ab, AssemblyWork.GetAppAssembly());
            Assert.Equal("示例系统 V2.1", AssemblyWork.GetAppVersion().ToString());
            // Declared newest first but returned in ascending version order.
            Assert.Equal(new[] { "2.0", "2.1" }, AssemblyWork.GetAppVersionReadmes().Select(r => r.Version));
            // A date with one-digit parts is stored zero-padded.
            Assert.Equal("2026-12-01", AssemblyWork.GetAppVersionReadmes(ab)[1].Date);
        }

        [Fact]
        public void ReadmeAttributesNormaliseSortAndRefuseBadText()
        {
            VersionReadmeAttribute[] readmes =
            {
                new VersionReadmeAttribute("1.10", "2011-4-15", "王伟", "新增", "修正"),
                new VersionReadmeAttribute("01.9", "2010-1-2", "王伟"),
            };
            Array.Sort(readmes);
            // Versions compare as numbers, so 1.9 sorts before 1.10, and a leading zero is
            // dropped.
            Assert.Equal("1.9", readmes[0].Version);
            Assert.Equal("2011-04-15", readmes[1].Date);
            Assert.Equal("版本：1.10" + Environment.NewLine + "日期：2011-04-15" + Environment.NewLine + "描述："
                + Environment.NewLine + "新增" + Environment.NewLine + "修正", readmes[1].ToString(false));
            // Without the false argument, ToString also includes the line naming who made the
            // change.
            Assert.Contains("修改人：王伟", readmes[1].ToString());

            CodeHistoryAttribute[] histories = { new CodeHistoryAttribute("2011-2-16", "王伟"), new CodeHistoryAttribute("2009-10-1", "王伟") };
            Array.Sort(histories);
            Assert.Equal("2009-10-01", histories[0].Date);

            SoftException e = Assert.Throws<SoftException>(() => new VersionReadmeAttribute("一", "2011-1-1", "x"));
            Assert.Equal(SoftError.DataConvertError, e.Error);
            Assert.Throws<SoftException>(() => new AppVersionReadmeAttribute("1.0", "不是日期", "x"));
            // A single-part version is rejected, as is a date with an out-of-range month and day.
            Assert.Throws<SoftException>(() => new ApplicationVersionAttribute("1", "示例"));
            Assert.Throws<SoftException>(() => new CodeHistoryAttribute("2011-13-40", "x"));
        }

        [Fact]
        public void TypesAreFoundByNameAndMadeDynamically()
        {
            Assert.Same(typeof(KeyValueXml), AssemblyWork.GetType("LORDELIX.IO.KeyValueXml"));
            // An unknown name returns null instead of throwing.
            Assert.Null(AssemblyWork.GetType("LORDELIX.IO.NoSuchType"));

            Type plain = AssemblyWork.GetDynamicType(typeof(PluginBase), "Dynamic.Plugin");
            Assert.True(plain.IsSubclassOf(typeof(PluginBase)));
            Assert.IsAssignableFrom<PluginBase>(Activator.CreateInstance(plain));

            Type marked = AssemblyWork.GetDynamicType(typeof(PluginBase), "Dynamic.Marked",
                new[] { Attr(typeof(CodeHistoryAttribute), "2011-2-16", "王伟") });
            Assert.Equal("2011-02-16", AssemblyWork.GetCodeHistorys(marked)[0].Date);
        }

        [Fact]
        public void PluginsAreFoundInAFileOrAFolder()
        {
            string dll = typeof(ReflectionTests).Assembly.Location;
            string folder = Path.Combine(Path.GetTempPath(), "ni-plugins");
            Directory.CreateDirectory(folder);
            // The copy plus a text file gives a folder holding one assembly and one file that is
            // not an assembly.
            File.Copy(dll, Path.Combine(folder, "Plugins.dll"), true);
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "不是程序集");

            Assert.Equal("first", DllClassCreator.FindAndCreateObjs<IPlugin>(dll).Single().Name);
            Assert.IsType<FirstPlugin>(DllClassCreator.FindAndCreateObjs<PluginBase>(folder).Single());
            Assert.IsType<FirstPlugin>(DllClassCreator.FindAndCreateObj<IPlugin>(folder, "*.dll"));
            // With only the text file matching, the search returns null instead of failing on a
            // non-assembly.
            Assert.Null(DllClassCreator.FindAndCreateObj<IPlugin>(folder, "*.txt"));
            // 抽象类不能创建对象，在查找并创建时跳过；只查找类型时照样返回。
            Assert.IsType<FirstPlugin>(DllClassCreator.FindAndCreateObj<PluginBase>(dll));
            Assert.Equal(new[] { typeof(AbstractPlugin), typeof(FirstPlugin) }, DllClassCreator.FindSubClasses<IPlugin>(folder));
            Assert.Equal(typeof(AbstractPlugin), DllClassCreator.FindSubClass<PluginBase>(dll));
            // Unrelated has no subclasses, and scanning every file, the text file included, still
            // ends in null.
            Assert.Null(DllClassCreator.FindSubClass<Unrelated>(folder, "*.*"));
            Assert.IsType<FirstPlugin>(DllClassCreator.FindAndCreateObj(dll, "NI.Tests.FirstPlugin"));
            // Creation by full type name returns null for a name that does not exist.
            Assert.Null(DllClassCreator.FindAndCreateObj(dll, "NI.Tests.Missing"));
        }

        [Fact]
        public void NonsupportedMembersAreSuspended()
        {
            Assert.True(NonsupportExplain.IsSuspensory(typeof(Device), "Port"));
            Assert.False(NonsupportExplain.IsSuspensory(new Device(), "Remark"));
            Assert.Equal("暂不支持串口。", NonsupportExplain.GetNonsupportExplanation(new Device(), "Port"));
            // A member without Nonsupport gives an empty explanation, not null.
            Assert.Equal("", NonsupportExplain.GetNonsupportExplanation(typeof(Device), "Remark"));
            Assert.True(NonsupportExplain.IsSuspensory(typeof(Device), "Send"));

            // 几个线程同时首次查询同一个类型。
            for (int i = 0; i < 20; i++)
            {
                // Each pass makes a new subclass, so the four parallel queries are all the first
                // lookup for that type; the Port marker is inherited from Device.
                Type type = AssemblyWork.GetDynamicType(typeof(Device), "Dynamic.Device" + i);
                System.Threading.Tasks.Parallel.For(0, 4, j => Assert.True(NonsupportExplain.IsSuspensory(type, "Port")));
            }
        }

        [Fact]
        public void MustInputMarksFieldsAndProperties()
        {
            Assert.True(MustInputAttribute.IsMustInput(typeof(Device).GetField("Code")));
            Assert.False(MustInputAttribute.IsMustInput(typeof(Device).GetMethod("Open")));
            Assert.True(MustInputAttribute.IsMustInput(typeof(Device), "Code"));
            Assert.False(MustInputAttribute.IsMustInput(typeof(Device), "Remark"));
            // A member name that does not exist returns false instead of throwing.
            Assert.False(MustInputAttribute.IsMustInput(typeof(Device), "Missing"));
        }
    }

    [CodeHistory("2026-12-13", "开发者")]
    public class Unrelated
    {
    }
}

/*
 * Provides static helpers over the assemblies loaded in the current application domain. UnLock
 * sets a process-wide unlock state by comparing the calling assembly's public key token with this
 * assembly's, or by matching a key-pair file beside this module. Check throws while that state is
 * unset, and other classes call Check from their static constructors. The rest gathers loaded and
 * referenced assemblies and picks those sharing this assembly's token or carrying
 * VersionReadmeAttribute. It reads and validates their version and history attributes, finds types
 * by name through a locked cache, and emits dynamic subclasses.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Emit;
using System.Threading;
using LORDELIX.IO;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 操作程序集的类。
    /// </summary>
    [CodeHistory("2010-10-15", "王伟", "修改了GetAssemblys()操作，使其在发现引用、加载等错误时处理异常。")]
    [CodeHistory("2009-10-1", "王伟", "增加了Check()操作,用于检查程序集是否解锁,如果未解锁,则引发异常.该操作一般在静态构造函数中调用。")]
    [CodeHistory("2009-10-2", "王伟", "将AssemblyLock改为AssemblyWork，增加有关代码历史和版本说明属性的一系列操作，该类将用于增强有关程序集的操作。")]
    [CodeHistory("2009-10-8", "王伟", "增加了有关应用软件版本信息属性的一系列操作，用于获取应用软件的版本、名称、变更自述信息等。")]
    [CodeHistory("2007-4-4", "王伟")]
    [CodeHistory("2011-2-16", "王伟", "增加了GetDynamicType()系列操作。")]
    public sealed class AssemblyWork
    {
        /// <summary>
        /// Holds the unlock marker: IsUnLock is true only while it equals the value UnLock assigns
        /// on success; any other value, including the initial 0, means locked.
        /// </summary>
        private static int lockedNumber = 0;

        /// <summary>
        /// 解锁操作。
        /// </summary>
        /// <remarks>
        /// 防盗版的基本办法就是对其所有程序集进行加锁，当需要解锁时，源代码必须
        /// 与公钥一致，这样就保证了公钥不一致的二进制资源无法运行。由于本类存在
        /// 于NI.dll中，而且其寄于公钥必须与NI.dll一致，所以外部可以找到本类的公钥，
        /// 方法是通过反射解析PE文件中Assembly静态数据表中.publickey和.
        /// publickeytoken再组合成公钥，密钥对解锁后，所编译出的程序集的密钥对，再尝试
        /// 解锁时，并不执行解锁任务，而且，这样的保密的办法进有一上登失的安全性。
        /// </remarks>
        public static void UnLock()
        {
            // Passes true, so the parameterless form also runs CheckCodeReadme once the key
            // comparison is done.
            UnLock(true);
        }

        /// <summary>
        /// 解锁操作。
        /// </summary>
        /// <remarks>
        /// 防盗版的基本办法就是对其所有程序集进行加锁，当需要解锁时，源代码必须
        /// 与公钥一致，这样就保证了公钥不一致的二进制资源无法运行。由于本类存在
        /// 于NI.dll中，而且其寄于公钥必须与NI.dll一致，所以外部可以找到本类的公钥，
        /// 方法是通过反射解析PE文件中Assembly静态数据表中.publickey和.
        /// publickeytoken再组合成公钥，密钥对解锁后，所编译出的程序集的密钥对，再尝试
        /// 解锁时，并不执行解锁任务，而且，这样的保密的办法进有一上登失的安全性。
        /// </remarks>
        /// <param name="debug">是否为调试模式</param>
        public static void UnLock(bool debug)
        {
            Assembly nia = typeof(AssemblyWork).Assembly;
            byte[] niPubkey = nia.GetName().GetPublicKeyToken();

            // GetCallingAssembly gives the assembly of the method that invoked UnLock(bool), so
            // that caller's token is what gets compared.
            Assembly ca = Assembly.GetCallingAssembly();
            byte[] caPubkey = ca.GetName().GetPublicKeyToken();

            //进度测试通过的解锁机制
            string backslashPath = DirectoryFile.GetBackslashPath(Path.GetDirectoryName(typeof(AssemblyWork).Module.FullyQualifiedName));
            // A caller with no token stays locked here, and the key-file test below gets its
            // chance.
            if (caPubkey == null)
            {
                lockedNumber = 0;
            }
            else
            {
                // Tokens of different length cannot match; equal-length tokens are compared byte
                // by byte, and the unlock value is set only if no byte differs.
                if (caPubkey.Length != niPubkey.Length)
                {
                    lockedNumber = 0;
                }
                else 
                {
                    bool flag1 = false;
                    for (int i = 0; i < niPubkey.Length; i++)
                    {
                        if (niPubkey[i] != caPubkey[i])
                        {
                            flag1 = true;
                            break;
                        }
                    }

                    if (!flag1)
                    {
                        lockedNumber = 4221219;
                    }
                    else
                    {
                        lockedNumber = 0;
                    }
                }
            }

            // Runs only when the token test failed: if the key-pair file exists beside this
            // module, its public key is compared with this assembly's full public key, and a match
            // unlocks as well.
            if (lockedNumber != 4221219)
            {
                string snkFileName = backslashPath + "CyteTro.snk";
                if (File.Exists(snkFileName))
                {
                    FileStream snkFile = null;
                    try
                    {
                        // FileShare.ReadWrite lets the file be opened while another process has it
                        // open for writing.
                        snkFile = new FileStream(snkFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        StrongNameKeyPair snkp = new StrongNameKeyPair(snkFile);
                        byte[] publicKey = snkp.PublicKey;
                        byte[] niPubkey2 = nia.GetName().GetPublicKey();

                        if ((publicKey != null) && (niPubkey2.Length == publicKey.Length))
                        {
                            bool flag1 = false;
                            for (int i = 0; i < niPubkey2.Length; i++)
                            {
                                if (niPubkey2[i] != publicKey[i])
                                {
                                    flag1 = true;
                                    break;
                                }
                            }

                            if (!flag1)
                            {
                                lockedNumber = 4221219;
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        // Closing in finally releases the file whether or not reading the key pair
                        // threw; any exception while reading leaves the state locked.
                        if (snkFile != null)
                        {
                            snkFile.Close();
                        }
                    }
                }
            }

            // Only in debug mode does unlocking go on to validate attributes; CheckCodeReadme
            // calls Check first, so it throws if neither test unlocked.
            if (debug)
            {
                //检测程序集历史
                CheckCodeReadme();
            }
        }

        /// <summary>
        /// 加锁操作。
        /// </summary>
        /// <remarks>
        /// 防盗版的基本办法就是对其所有程序集进行加锁，当需要解锁时，源代码必须
        /// 与公钥一致，这样就保证了公钥不一致的二进制资源无法运行。由于本类存在
        /// 于NI.dll中，而且其寄于公钥必须与NI.dll一致，所以外部可以找到本类的公钥，
        /// 方法是通过反射解析PE文件中Assembly静态数据表中.publickey和.
        /// publickeytoken再组合成公钥，密钥对解锁后，所编译出的程序集的密钥对，再尝试
        /// 解锁时，并不执行解锁任务，而且，这样的保密的办法进有一上登失的安全性。
        /// </remarks>
        public static void Lock()
        {
            //此操作将导致未加密的程序集无法进行实例化操作
            lockedNumber = 0;
        }

        /// <summary>
        /// 表示程序集是否处于解锁状态。
        /// </summary>
        public static bool IsUnLock
        {
            get {
                if (lockedNumber != 4221219)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 检查程序集是否已经解锁。如果未解锁，则引发异常。
        /// 通常在某个静态构造函数中调用，
        /// 检查该程序集模块已加载为一个实例时是否被解锁。
        /// </summary>
        public static void Check()
        {
            // The SoftException thrown here, when raised from a static constructor, leaves that
            // class uninitialised, and later use of it raises TypeInitializationException.
            if (!IsUnLock)
            {
                throw new SoftException("程序集处于锁定状态,无法加载服务.");
            }
        }

        /// <summary>
        /// 获取域应用程序已读取其程序集的数组。
        /// 经严测，Assembly.GetReferencedAssemblies()有诸多BUG，
        /// 所以弃之不用。
        /// 在发现引用、加载等错误时处理异常。
        /// </summary>
        /// <returns>当前域应用程序已读取其程序集的数组。</returns>
        public static Assembly[] GetAssemblys()
        {
            // A failure returns an empty array instead of null, so callers can loop over the result
            // without a null check.
            Assembly[] ass;
            try
            {
                ass = AppDomain.CurrentDomain.GetAssemblies();
            }
            catch
            {
                return new Assembly[] { };
            }

            //去重
            Dictionary<string, Assembly> assemblyDict = new Dictionary<string, Assembly>();
            // Each loaded assembly contributes its loadable references first and then itself;
            // entries are keyed by FullName, so an assembly reached both ways is kept once, as the
            // first instance found.
            for(int i = 0; i < ass.Length; i++)
            {
                AssemblyName[] an = null;
                try
                {
                    // An assembly whose references cannot be read is still kept itself.
                    an = ass[i].GetReferencedAssemblies();
                }
                catch
                {
                    an = new AssemblyName[] { };
                }

                for(int j = 0; j < an.Length; j++)
                {
                    Assembly a = null;
                    try
                    {
                        // Assembly.Load can bring referenced assemblies that were not yet loaded
                        // into the domain, so this call may grow the loaded set; a reference that
                        // fails to load is skipped.
                        a = Assembly.Load(an[j]);
                    }
                    catch
                    {
                        continue;
                    }

                    if (!assemblyDict.ContainsKey(a.FullName))
                    {
                        assemblyDict.Add(a.FullName, a);
                    }
                }

                if (!assemblyDict.ContainsKey(ass[i].FullName))
                {
                    assemblyDict.Add(ass[i].FullName, ass[i]);
                }
            }
            
            // The array follows the dictionary's enumeration order, not the domain's load order,
            // so no particular order is promised.
            ass = new Assembly[assemblyDict.Count];
            assemblyDict.Values.CopyTo(ass, 0);
            return ass;
        }

        /// <summary>
        /// 获取本系列软件的程序集数组。
        /// 本系列软件的程序集的特点是本类所在程序集的强名称密钥对的公钥符号（公钥的前8位）相同，
        /// 或存在VersionReadmeAttribute属性。
        /// </summary>
        /// <returns>当前域应用程序的本系列软件的程序集数组。</returns>
        public static Assembly[] GetDHAssemblys()
        {
            // An assembly joins the family by either of two tests: its public key token equals
            // this assembly's byte for byte, or it carries at least one VersionReadmeAttribute. A
            // token match continues past the attribute test, so each assembly is added at most
            // once.
            Assembly a = typeof(AssemblyWork).Assembly;
            byte[] pubKeyToken = a.GetName().GetPublicKeyToken();
            Assembly[] ass = GetAssemblys();
            List<Assembly> list = new List<Assembly>();
            for (int i = 0; i < ass.Length; i++)
            {
                byte[] pk = ass[i].GetName().GetPublicKeyToken();
                if ((pk != null) && (pk.Length == pubKeyToken.Length))
                {
                    bool differs = false;
                    for (int j = 0; j < pubKeyToken.Length; j++)
                    {
                        if (pubKeyToken[j] != pk[j])
                        {
                            differs = true;
                            break;
                        }
                    }
                   
                    if (!differs)
                    {
                        list.Add(ass[i]);
                        continue;
                    }
                }

                //检查程序集版本说明属性是否存在
                object[] attrs = ass[i].GetCustomAttributes(typeof(VersionReadmeAttribute), true);
                if ((attrs != null) && (attrs.Length > 0))
                {
                    list.Add(ass[i]);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// 获取指定的程序集是否为本系列软件的程序集。
        /// 本系列软件的程序集的特点是本类所在程序集的强名称密钥对的公钥符号（公钥的前8位）相同，
        /// 或存在VersionReadmeAttribute属性。
        /// </summary>
        /// <returns>指定的程序集是否为本系列软件的程序集。</returns>
        public static bool IsDHAssembly(Assembly assembly)
        {
            // Applies the same two tests to one assembly: a matching token returns true at once,
            // otherwise the presence of VersionReadmeAttribute decides.
            Assembly a = typeof(AssemblyWork).Assembly;
            byte[] pubKeyToken = a.GetName().GetPublicKeyToken();
            Assembly[] ass = GetAssemblys();
            byte[] pk = assembly.GetName().GetPublicKeyToken();
            if ((pk != null) && (pk.Length == pubKeyToken.Length))
            {
                bool matches = true;
                for (int j = 0; j < pubKeyToken.Length; j++)
                {
                    if (pubKeyToken[j] != pk[j])
                    {
                        matches = false;
                        break;
                    }
                }

                if (matches)
                {
                    return true;
                }
            }

            //检查程序集版本说明属性是否存在
            object[] attrs = assembly.GetCustomAttributes(typeof(VersionReadmeAttribute), true);
            if ((attrs != null) && (attrs.Length > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取程序集版本说明属性的数组。
        /// </summary>
        /// <param name="assembly">程序集。</param>
        /// <returns>程序集版本说明属性的数组。</returns>
        public static VersionReadmeAttribute[] GetVersionReadmes(Assembly assembly)
        {
            // A null cast result becomes an empty array; otherwise the attributes are sorted by
            // their own comparison, and CheckCodeReadme takes the last element as the newest
            // described version.
            VersionReadmeAttribute[] attrs = assembly.GetCustomAttributes(typeof(VersionReadmeAttribute), true) as VersionReadmeAttribute[];
            if (attrs == null)
            {
                attrs = new VersionReadmeAttribute[] { };
            }
            else
            {
                Array.Sort(attrs);
            }

            return attrs;
        }

        /// <summary>
        /// 获取代码历史属性的数组。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <returns>成员的代码历史属性的数组。</returns>
        public static CodeHistoryAttribute[] GetCodeHistorys(Type type)
        {
            List<CodeHistoryAttribute> list = new List<CodeHistoryAttribute>();
            // Takes history attributes declared on the type itself, with inherit false, then those
            // Reflector.FindMembers reports on its members. Each is tagged with where it was
            // found, and the whole set is returned sorted.
            CodeHistoryAttribute[] attrs = type.GetCustomAttributes(typeof(CodeHistoryAttribute), false) as CodeHistoryAttribute[];
            if (attrs != null)
            {
                for (int n = 0; n < attrs.Length; n++)
                {
                    // MemberInfo is written onto the attribute instance that reflection returned,
                    // recording which member declared it.
                    attrs[n].MemberInfo = type;
                    list.Add(attrs[n]);
                }
            }

            MemberAttributeInfo[] mais = Reflector.FindMembers(Reflector.AllCriteria, type, true, new Type[] { typeof(CodeHistoryAttribute) });
            if (mais != null)
            {
                for (int i = 0; i < mais.Length; i++)
                {
                    for (int j = 0; j < mais[i].Count; j++)
                    {
                        // The cast assumes every attribute the search returns is a
                        // CodeHistoryAttribute; any other kind leaves history null and throws on the
                        // next line.
                        CodeHistoryAttribute history = mais[i].Attributes[j] as CodeHistoryAttribute;
                        history.MemberInfo = mais[i].MemberInfo;
                        list.Add(history);
                    }
                }
            }
            attrs = list.ToArray();
            // Any exception from the attributes' comparison surfaces from this call;
            // CheckCodeReadme reports it as a history format error for the type.
            Array.Sort(attrs);
            return attrs;
        }

        /// <summary>
        /// 获取当前域的应用软件的程序集。
        /// </summary>
        /// <returns>应用软件的程序集。</returns>
        public static Assembly GetAppAssembly()
        {
            // Returns the first family assembly, in GetDHAssemblys order, that carries
            // ApplicationVersionAttribute, or null when none does.
            Assembly[] ass = GetDHAssemblys();
            for (int i = 0; i < ass.Length; i++)
            {
                object[] attrs = ass[i].GetCustomAttributes(typeof(ApplicationVersionAttribute), true);
                if ((attrs != null) && (attrs.Length > 0))
                {
                    return ass[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取程序集的应用软件版本信息属性。
        /// </summary>
        /// <param name="assembly">程序集。</param>
        /// <returns>应用软件版本信息属性。</returns>
        public static ApplicationVersionAttribute GetAppVersion(Assembly assembly)
        {
            // Returns the first element that casts to ApplicationVersionAttribute, or null when
            // the assembly has none.
            object[] attrs = assembly.GetCustomAttributes(typeof(ApplicationVersionAttribute), true);
            if ((attrs != null) && (attrs.Length > 0))
            {
                for (int n = 0; n < attrs.Length; n++)
                {
                    ApplicationVersionAttribute app = attrs[n] as ApplicationVersionAttribute;
                    if (app != null)
                    {
                        return app;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获取程序集的应用软件版本说明属性的数组。
        /// </summary>
        /// <param name="assembly">程序集。</param>
        /// <returns>应用软件版本说明属性的数组。</returns>
        public static AppVersionReadmeAttribute[] GetAppVersionReadmes(Assembly assembly)
        {
            // Sorted by AppVersionReadmeAttribute.CompareTo, so versions ascend and the last
            // element is the highest; readmes 1.0, 1.10 and 1.9 sort to 1.0, 1.9, 1.10.
            AppVersionReadmeAttribute[] attrs = assembly.GetCustomAttributes(typeof(AppVersionReadmeAttribute), true) as AppVersionReadmeAttribute[];
            if (attrs == null)
            {
                attrs = new AppVersionReadmeAttribute[] { };
            }
            else
            {
                Array.Sort(attrs);
            }

            return attrs;
        }

        /// <summary>
        /// 获取当前域应用软件的版本信息属性。
        /// </summary>
        /// <returns>应用软件的版本信息属性。</returns>
        public static ApplicationVersionAttribute GetAppVersion()
        {
            // Null when no family assembly carries ApplicationVersionAttribute.
            Assembly a = GetAppAssembly();
            if (a != null)
            {
                return GetAppVersion(a);
            }
            return null;
        }

        /// <summary>
        /// 获取当前域应用软件的版本说明属性的数组。
        /// </summary>
        /// <returns>应用软件版本说明属性的数组。</returns>
        public static AppVersionReadmeAttribute[] GetAppVersionReadmes()
        {
            Assembly a = GetAppAssembly();
            if (a != null)
            {
                return GetAppVersionReadmes(a);
            }
            // An empty array rather than null when no application assembly is found, so callers
            // can loop without a check.
            return new AppVersionReadmeAttribute[] { };
        }

        /// <summary>
        /// 检测程序集的应用软件版本的变更说明及开发者加载的程序集的代码历史信息是否规范。
        /// </summary>
        [CodeHistory("2009-10-29", "王伟", "新建。")]
        public static void CheckCodeReadme()
        {
            // Validates in order: the unlock state, then for each family assembly its version
            // readmes, its application version and readmes, and the history attributes of its
            // types. The first problem throws a SoftException naming the assembly or type.
            Check();

            //检查程序集版本说明
            Assembly[] ass = GetDHAssemblys();
            foreach (Assembly a in ass)
            {
                Version v = a.GetName().Version;
                VersionReadmeAttribute[] verreadmes = null;
                try
                {
                    // Attribute constructors run when the attributes are read, so an exception
                    // from any of them surfaces here and is rewrapped with the assembly name.
                    verreadmes = GetVersionReadmes(a);
                }
                catch (Exception ex)
                { 
                    throw new SoftException(ex, "代码规范错误：程序集 {0} 的程序集版本说明信息的内容有错误：{1}", a.FullName, ex.Message);
                }
                if ((verreadmes == null) || (verreadmes.Length <= 0))
                {
                    throw new SoftException("代码规范错误：程序集 {0} 没有一个程序集版本说明属性。请为该程序集编写版本说明信息。", a.FullName);
                }
                if (!v.Equals(new Version(verreadmes[verreadmes.Length - 1].Version)))
                {
                    throw new SoftException("代码规范错误：程序集 {0} 的版本是 {1} ，该程序集版本说明属性最后说明的版本却是 {2}，两者不匹配。请为该程序集编写正确的版本说明信息。", a.FullName, v.ToString(), verreadmes[verreadmes.Length - 1].Version.ToString());
                }

                //检查程序集的应用软件版本说明
                ApplicationVersionAttribute appv = null;
                try{
                    appv = GetAppVersion(a);
                }
                catch(Exception ex2){
                    throw new SoftException(ex2, "代码规范错误：程序集 {0} 的应用软件版本信息的内容有错误：{1}", a.FullName, ex2.Message);
                }
                // Application-level checks apply only to an assembly that carries
                // ApplicationVersionAttribute; the others go straight to the type checks.
                if (appv != null)
                {
                    //必须有应用软件说明
                    AppVersionReadmeAttribute[] appReadmes = null;
                    try
                    {
                        appReadmes = GetAppVersionReadmes(a);
                    }
                    catch (Exception ex2)
                    {
                        throw new SoftException(ex2, "代码规范错误：程序集 {0} 的程序集应用软件版本说明信息的内容有错误：{1}", a.FullName, ex2.Message);
                    }
                    if (appReadmes.Length <= 0)
                    {
                        throw new SoftException("代码规范错误：程序集 {0} 没有一个应用软件版本说明属性。请为该程序集编写应用软件版本说明信息。", a.FullName);
                    }

                    // The same exact comparison: the application version must equal the highest
                    // AppVersionReadmeAttribute version component for component.
                    if(!(new Version(appv.Version)).Equals(new Version(appReadmes[appReadmes.Length - 1].Version)))
                    {
                        throw new SoftException("代码规范错误：程序集 {0} 的应用软件版本是 {1} ，该程序集应用软件版本说明属性最后说明的版本却是 {2}，两者不匹配。请为该程序集编写正确的应用软件版本说明信息。", 
                            a.FullName, appv.ToString(), appReadmes[appReadmes.Length - 1].Version.ToString());
                    }
                }

                //检查开发者的类成员代码历史信息,该信息可以存在，也可以不存在。存在时格式必须正确。
                Type[] ts = a.GetTypes();
                // The types come from GetTypes, which includes nested and non-public types; an
                // exception from GetTypes itself is not rewrapped.
                foreach (Type t in ts)
                {
                    // Types marked GeneratedCode or CompilerGenerated, and those whose names start
                    // with "<" as compiler-made types do, are exempt from the history requirement.
                    object[] os = t.GetCustomAttributes(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute), false);
                    if ((os != null) && (os.Length > 0))
                    {
                        continue;
                    }
                    os = t.GetCustomAttributes(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false);
                    if ((os != null) && (os.Length > 0))
                    {
                        continue;
                    }
                    if(t.FullName.StartsWith("<"))
                    {
                        continue;
                    }

                    //类必须具有代码历史信息
                    CodeHistoryAttribute[] attrs = null;
                    try
                    {
                        attrs = t.GetCustomAttributes(typeof(CodeHistoryAttribute), false) as CodeHistoryAttribute[];
                    }
                    catch (Exception ex2)
                    {
                        throw new SoftException(ex2, "代码规范错误：类 {0} 中代码修改历史信息的内容有错误：{1}", t.FullName, ex2.Message);
                    }
                    // Every remaining type needs at least one CodeHistoryAttribute declared on
                    // itself; an inherited one does not count.
                    if ((attrs == null) || (attrs.Length <= 0))
                    {
                        throw new SoftException("代码规范错误：类 {0} 中没有一个代码修改历史信息属性。请为该类编写代码历史修改信息。", t.FullName);
                    }

                    //检出内容的格式
                    try
                    {
                        // This call reads and sorts the member-level history attributes as well,
                        // so any failure there is reported as a format error for this type.
                        attrs = GetCodeHistorys(t);
                    }
                    catch (Exception ex2)
                    {
                        throw new SoftException(ex2, "代码规范错误：类 {0} 中代码修改历史信息的内容有错误：{1}", t.FullName, ex2.Message);
                    }
                }
            }   
        }

        /// <summary>
        /// 从当前域已加载的程序集中根据类型名查找类型，并返回该类型对象。
        /// 本函数内含有类型缓冲区，处理并发时已经保证线程安全。
        /// </summary>
        /// <param name="name"> 要检索的类型的 <see cref="System.Type.FullName"/>。</param>
        /// <returns>表示具有指定名称的类型的 <see cref="System.Type"/> 对象。 </returns>
        [CodeHistory("2009-10-21", "王伟", "新建。")]
        public static Type GetType(string name)
        {
            // Lookups and inserts share one lock on the AssemblyWork type, so concurrent callers
            // search one at a time. A name that is not found is not cached, so a miss repeats the
            // full search and may succeed later, once the defining assembly has loaded.
            lock (typeof(AssemblyWork))
            {
                Type t = null;
                if (!typeBufferDict.TryGetValue(name, out t))
                {
                    Assembly[] ass = GetAssemblys();
                    foreach (Assembly a in ass)
                    {
                        // Lookup is case-sensitive and does not throw; the first assembly in
                        // GetAssemblys order that defines the name wins.
                        t = a.GetType(name, false, false);
                        if (t != null)
                        {
                            typeBufferDict.Add(name, t);
                            break;
                        }
                    }
                }

                return t;
            }
        }

        /// <summary>
        /// Caches found types under the exact name string passed to GetType; entries are never
        /// removed.
        /// </summary>
        private static Dictionary<string, Type> typeBufferDict = new Dictionary<string, Type>();

        /// <summary>
        /// 创建一个动态类型。
        /// </summary>
        /// <param name="baseType">基类型。</param>
        /// <param name="classFullName">类名。</param>
        /// <param name="customAttrBuilders">自定义特性构建器数据。</param>
        /// <returns>动态类型。</returns>
        public static Type GetDynamicType(Type baseType, string classFullName, CustomAttributeBuilder[] customAttrBuilders)
        {
            lock (typeof(AssemblyWork))
            {
                // Each call defines a new dynamic assembly with one module, so repeated calls with
                // the same class name give distinct Type objects, not a cached one.
                AssemblyName aName = new AssemblyName();
                aName.Name = "DynamicCreateType";
                AssemblyBuilder ab = Thread.GetDomain().DefineDynamicAssembly(aName, AssemblyBuilderAccess.RunAndSave);
                ModuleBuilder mb = ab.DefineDynamicModule("DynamicCreateType");
                // The type is public and derives from baseType. With no constructor defined,
                // CreateType adds a default one that calls the base type's parameterless
                // constructor, so that constructor must exist and be accessible.
                TypeBuilder tb = mb.DefineType( classFullName, TypeAttributes.Public, baseType);
                if((customAttrBuilders != null) && (customAttrBuilders.Length>0))
                {
                    foreach(CustomAttributeBuilder cab in customAttrBuilders)
                    {
                        // Builders are applied to the type itself in array order; a null or empty
                        // array adds none.
                        tb.SetCustomAttribute(cab);
                    }
                }

                return tb.CreateType();
            }
        }

        /// <summary>
        /// 创建一个动态类型。
        /// </summary>
        /// <remarks>
        /// 此动态类型默认情况下仅实现一个默认的构造函数。
        /// </remarks>
        /// <param name="baseType">基类型。</param>
        /// <param name="classFullName">类名。</param>
        /// <returns>动态类型。</returns>
        public static Type GetDynamicType(Type baseType, string classFullName)
        {
            return GetDynamicType(baseType, classFullName, null);
        }
    }
}

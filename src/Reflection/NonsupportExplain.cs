using System;
using System.Collections.Generic;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 此类提供一组反射解析元素上的非支持解释的常用操作。
    /// 实现解析的缓存机制。
    /// </summary>
    [CodeHistory("2009-9-9", "王伟")]
    [CodeHistory("2009-9-15", "王伟", "将其写入NI.dll，并修改为通用类。")]
    [CodeHistory("2009-10-1", "王伟", "增加了静态构造函数,利用AssemblyLock.Check()检查程序集锁。")]
    public static class NonsupportExplain
    {
        /// <summary>
        /// 静态构造函数。
        /// 检查程序集是否以及被解锁。
        /// </summary>
        static NonsupportExplain()
        {
            // The cache is created before Check. Lookups lock the class while they fill it.
            nonsupportElemDict = new Dictionary<string, Dictionary<string, string>>();
            AssemblyWork.Check();
        }

        /// <summary>
        /// 获取指定类型的属性对外不支持的属性集。
        /// </summary>
        /// <param name="type">反射对象的类型。</param>
        /// <returns>不支持的属性集。</returns>
        private static Dictionary<string, string> GetNonsupports(Type type)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            // The third argument is false here, unlike the search in GetCodeHistorys.
            MemberAttributeInfo[] attrs = Reflector.FindMembers(Reflector.AllCriteria, type, false, new Type[] { typeof(NonsupportAttribute) });
            foreach(MemberAttributeInfo attr in attrs)
            {
                NonsupportAttribute a = attr.Attribute as NonsupportAttribute;
                // Keyed by member name alone, so for marked overloads the last explanation read
                // is kept.
                map[attr.MemberInfo.Name] = a.Explanation;
            }
            return map;
        }

        /// <summary>
        /// 指定属性名是否为悬置的属性。
        /// </summary>
        /// <param name="type">反射对象的类型。</param>
        /// <param name="memberName">成员名。</param>
        /// <returns>成员性是否为悬置的属性。</returns>
        public static bool IsSuspensory(Type type, string memberName)
        {
            Dictionary<string, string> ns;
            // The cache is keyed by FullName, so types of the same name from different assemblies
            // share one entry.
            lock (typeof(NonsupportExplain))
            {
                if (!nonsupportElemDict.TryGetValue(type.FullName, out ns))
                {
                    ns = GetNonsupports(type);
                    nonsupportElemDict.Add(type.FullName, ns);
                }
            }

            // Returns true when the member is marked with NonsupportAttribute.
            return ns.ContainsKey(memberName);
        }

        /// <summary>
        /// 指定属性名是否为悬置的属性。
        /// </summary>
        /// <param name="obj">反射对象。</param>
        /// <param name="memberName">成员名</param>
        /// <returns>成员性是否为悬置的属性。</returns>
        public static bool IsSuspensory(object obj, string memberName)
        {
            return IsSuspensory(obj.GetType(), memberName);
        }

        /// <summary>
        /// 获取指定属性的悬置说明。
        /// </summary>
        /// <param name="obj">反射对象。</param>
        /// <param name="memberName">成员名。</param>
        /// <returns>非支持原因的说明。</returns>
        public static string GetNonsupportExplanation(object obj, string memberName)
        {
            return GetNonsupportExplanation(obj.GetType(), memberName);
        }

        /// <summary>
        /// 获取指定属性的悬置说明。
        /// </summary>
        /// <param name="type">反射对象的类型。</param>
        /// <param name="memberName">成员名。</param>
        /// <returns>非支持原因的说明。</returns>
        public static string GetNonsupportExplanation(Type type, string memberName)
        {
            Dictionary<string, string> ns;
            lock (typeof(NonsupportExplain))
            {
                if (!nonsupportElemDict.TryGetValue(type.FullName, out ns))
                {
                    ns = GetNonsupports(type);
                    nonsupportElemDict.Add(type.FullName, ns);
                }
            }

            string v;
            // An unmarked or unknown member gives "" rather than null.
            if (ns.TryGetValue(memberName, out v))
            {
                return v;
            }
            return "";
        }

        private static Dictionary<string, Dictionary<string, string>> nonsupportElemDict;
    }
}

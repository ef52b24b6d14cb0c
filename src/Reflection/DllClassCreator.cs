/*
 * Loads assemblies from a single file or from the files of a directory and finds the types in them
 * that derive from a class ParentT or implement an interface ParentT, either returning those types
 * or creating objects from them. Every search method repeats the same steps. A path naming an
 * existing file is used alone; any other path goes to DirectoryFile.GetValidPath and is searched
 * with the pattern. Each file is loaded through GetAssembly, and the types of each loaded assembly
 * are tested in order. The plural methods gather all matches, the singular ones stop at the first,
 * and the overloads without a pattern search with "*.*". A separate FindAndCreateObj overload
 * creates a named type from one file with no parent check.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using LORDELIX.IO;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// Dll中的类生成器。
    /// </summary>
    [CodeHistory("2010-3-31", "王华")]
    [CodeHistory("2010-10-15", "王华", "增加了FindAndCreateObj(string dllPath, string typeFullName)操作。")]
    public static class DllClassCreator
    {
        /// <summary>
        /// 获取指定文件对应的程序集对象。
        /// </summary>
        /// <param name="file">程序集文件。</param>
        private static Assembly GetAssembly(string file)
        {
            // Any load failure, such as a file that is not an assembly, yields null, and the
            // search loops skip that file; with the "*.*" pattern this lets non-assembly files sit
            // in the same directory.
            try
            {
                return Assembly.LoadFrom(file);
            }
            catch
            {
                return null;
            }
        }

        #region FindAndCreateObjs

        /// <summary>
        /// 寻找指定类型的子类，并创建这些子类的对象。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        /// <param name="searchPattern">搜索文件的匹配条件。</param>
        public static ParentT[] FindAndCreateObjs<ParentT>(string dllPath, string searchPattern)
            where ParentT : class
        {
            Assembly _assembly;
            Type[] _types;
            Type[] _interfaces;

            string[] dlls;
            // Directory.GetFiles with a pattern searches only the top directory, not its
            // subdirectories.
            if (File.Exists(dllPath))
                dlls = new string[] { dllPath };
            else
                dlls = Directory.GetFiles(DirectoryFile.GetValidPath(dllPath), searchPattern);

            List<ParentT> objs = new List<ParentT>();

            for (int i = 0; i < dlls.Length; i++)
            {
                _assembly = GetAssembly(dlls[i]);
                if (_assembly != null)
                {
                    // GetTypes is outside the try in GetAssembly, so an exception from it, for
                    // example when a type's dependencies cannot be loaded, reaches the caller.
                    _types = _assembly.GetTypes();
                    foreach (Type type in _types)
                    {
                        // An interface parent matches types that list it among their implemented
                        // interfaces. A class parent matches through IsSubclassOf, which excludes
                        // the parent type itself. Abstract classes and interfaces cannot be
                        // created and are passed over.
                        if (type.IsAbstract)
                        {
                            continue;
                        }
                        if (typeof(ParentT).IsInterface)
                        {
                            _interfaces = type.GetInterfaces();
                            // GetInterfaces lists each implemented interface once, including ones
                            // inherited from base types, so this loop creates a matching type at
                            // most once.
                            foreach (Type interfaceType in _interfaces)
                            {
                                if (interfaceType.Equals(typeof(ParentT)))
                                {
                                    // Activator.CreateInstance(Type) needs a public parameterless
                                    // constructor; a type without one makes it throw, nothing here
                                    // catches that, and the exception leaves the method with no
                                    // array returned.
                                    ParentT item = Activator.CreateInstance(type) as ParentT;
                                    if (item != null)
                                    {
                                        objs.Add(item);
                                    }
                                }
                            }
                        }
                        else if (type.IsSubclassOf(typeof(ParentT)))
                        {
                            ParentT item = Activator.CreateInstance(type) as ParentT;
                            if (item != null)
                            {
                                objs.Add(item);
                            }
                        }
                    }
                }
            }

            // The array follows file order first and then each assembly's type order; no match
            // gives an empty array, never null.
            return objs.ToArray();
        }

        /// <summary>
        /// 寻找指定类型的子类，并创建这些子类的对象。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        public static ParentT[] FindAndCreateObjs<ParentT>(string dllPath)
            where ParentT : class
        {
            // "*.*" returns every file in the directory, and GetAssembly drops those that cannot
            // be loaded.
            return FindAndCreateObjs<ParentT>(dllPath, "*.*");
        }

        #endregion

        #region FindAndCreateObj

        /// <summary>
        ///  寻找一个指定类型的子类，并创建这个子类的对象。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        /// <param name="searchPattern">搜索文件的匹配条件。</param>
        public static ParentT FindAndCreateObj<ParentT>(string dllPath, string searchPattern)
            where ParentT : class
        {
            Assembly _assembly;
            Type[] _types;
            Type[] _interfaces;

            string[] dlls;
            if (File.Exists(dllPath))
                dlls = new string[] { dllPath };
            else
                dlls = Directory.GetFiles(DirectoryFile.GetValidPath(dllPath), searchPattern);

            // The first type in file and type order that can be created wins, so the result
            // depends on the order Directory.GetFiles returns.
            for (int i = 0; i < dlls.Length; i++)
            {
                _assembly = GetAssembly(dlls[i]);
                if (_assembly != null)
                {
                    _types = _assembly.GetTypes();
                    foreach (Type type in _types)
                    {
                        // IsAbstract is also true for static classes, so they are skipped along
                        // with interfaces and abstract classes.
                        if (type.IsAbstract)
                        {
                            continue;
                        }
                        if (typeof(ParentT).IsInterface)
                        {
                            _interfaces = type.GetInterfaces();
                            foreach (Type interfaceType in _interfaces)
                            {
                                if (interfaceType.Equals(typeof(ParentT)))
                                {
                                    ParentT item = Activator.CreateInstance(type) as ParentT;
                                    if (item != null)
                                    {
                                        return item;
                                    }
                                }
                            }
                        }
                        else if (type.IsSubclassOf(typeof(ParentT)))
                        {
                            ParentT item = Activator.CreateInstance(type) as ParentT;
                            if (item != null)
                            {
                                return item;
                            }
                        }
                    }
                }
            }

            // null covers no file, no loadable assembly and no creatable matching type alike.
            return null;
        }

        /// <summary>
        /// 寻找一个指定类型的子类，并创建这个子类的对象。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        public static ParentT FindAndCreateObj<ParentT>(string dllPath)
            where ParentT : class
        {
            return FindAndCreateObj<ParentT>(dllPath, "*.*");
        }

        #endregion

        #region FindSubClasses

        /// <summary>
        /// 寻找指定类型的子类集合。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        /// <param name="searchPattern">搜索文件的匹配条件。</param>
        public static Type[] FindSubClasses<ParentT>(string dllPath, string searchPattern)
            where ParentT : class
        {
            Assembly _assembly;
            Type[] _types;
            Type[] _interfaces;

            string[] dlls;
            if (File.Exists(dllPath))
                dlls = new string[] { dllPath };
            else
                dlls = Directory.GetFiles(DirectoryFile.GetValidPath(dllPath), searchPattern);

            List<Type> list = new List<Type>();

            for (int i = 0; i < dlls.Length; i++)
            {
                _assembly = GetAssembly(dlls[i]);
                if (_assembly != null)
                {
                    _types = _assembly.GetTypes();
                    foreach (Type type in _types)
                    {
                        // Unlike the creating methods there is no IsAbstract test here, so
                        // abstract classes and interfaces that derive from ParentT are listed too.
                        // ParentT itself is never listed, since IsSubclassOf excludes it and an
                        // interface does not report itself among its own GetInterfaces.
                        if (typeof(ParentT).IsInterface)
                        {
                            _interfaces = type.GetInterfaces();
                            foreach (Type interfaceType in _interfaces)
                            {
                                if (interfaceType.Equals(typeof(ParentT)))
                                {
                                    list.Add(type);
                                }
                            }
                        }
                        else if (type.IsSubclassOf(typeof(ParentT)))
                        {
                            list.Add(type);
                        }
                    }
                }
            }

            // Nothing is created, so types without a parameterless constructor are included as
            // well.
            return list.ToArray();
        }

        /// <summary>
        /// 寻找指定类型的子类集合。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        public static Type[] FindSubClasses<ParentT>(string dllPath)
            where ParentT : class
        {
            return FindSubClasses<ParentT>(dllPath, "*.*");
        }

        #endregion

        #region FindSubClass

        /// <summary>
        /// 寻找一个指定类型的子类。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        /// <param name="searchPattern">搜索文件的匹配条件。</param>
        public static Type FindSubClass<ParentT>(string dllPath, string searchPattern)
            where ParentT : class
        {
            Assembly _assembly;
            Type[] _types;
            Type[] _interfaces;

            string[] dlls;
            if (File.Exists(dllPath))
                dlls = new string[] { dllPath };
            else
                dlls = Directory.GetFiles(DirectoryFile.GetValidPath(dllPath), searchPattern);

            for (int i = 0; i < dlls.Length; i++)
            {
                _assembly = GetAssembly(dlls[i]);
                if (_assembly != null)
                {
                    _types = _assembly.GetTypes();
                    foreach (Type type in _types)
                    {
                        if (typeof(ParentT).IsInterface)
                        {
                            _interfaces = type.GetInterfaces();
                            foreach (Type interfaceType in _interfaces)
                            {
                                if (interfaceType.Equals(typeof(ParentT)))
                                {
                                    // The first match in file and type order is returned, and it
                                    // may be an abstract class or an interface, neither of which
                                    // Activator.CreateInstance can build.
                                    return type;
                                }
                            }
                        }
                        else if (type.IsSubclassOf(typeof(ParentT)))
                        {
                            return type;
                        }
                    }
                }
            }

            // null when no loaded file holds a match.
            return null;
        }

        /// <summary>
        /// 寻找一个指定类型的子类。
        /// </summary>
        /// <param name="dllPath">Dll文件或者目录路径。</param>
        public static Type FindSubClass<ParentT>(string dllPath)
            where ParentT : class
        {
            return FindSubClass<ParentT>(dllPath, "*.*");
        }

        #endregion

        #region FindAndCreateObj

        /// <summary>
        /// 寻找一个指定类型的子类，并创建这个子类的对象。
        /// </summary>
        /// <param name="dllPath">Dll文件路径。</param>
        /// <param name="typeFullName">类型的完整名称。</param>
        public static object FindAndCreateObj(string dllPath, string typeFullName)
        {
            // Only this one file is loaded; a directory path or a load failure gives null.
            Assembly _assembly = GetAssembly(dllPath);
            if (_assembly == null)
                return null;
            // throwOnError false turns an unknown name into null rather than an exception, and
            // ignoreCase false makes the full name, namespace included, match case-sensitively.
            Type type = _assembly.GetType(typeFullName,false, false);
            if (type != null)
            {
                // The created object is returned as object with no check against any parent type,
                // and a type lacking a public parameterless constructor makes CreateInstance throw
                // to the caller.
                return Activator.CreateInstance(type);
            }
            return null;
        }
        #endregion
    }
}

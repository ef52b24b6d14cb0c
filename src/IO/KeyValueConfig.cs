/*
 * Copies values between a key-value XML file and the fields and properties of a type or object
 * that carry KeyValueConfigAttribute. The public overloads pick the target: a Type means its
 * static members with a null instance, and an object means its instance members, found through
 * obj.GetType(). Both directions go through the two private workers. Each worker builds a
 * KeyValueXml with the given encryptKeyCode and uses the attribute's Name as the key, or the
 * member's own name when that Name is blank. Values are converted with DataConvert.
 */
using System;
using System.Reflection;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
    /// <summary>
    /// “键-值”配置。
    /// </summary>
    [CodeHistory("2006-7-30", "王华")]
    [CodeHistory("2009-10-1", "王华", "增加了静态构造函数,利用AssemblyLock.Check()检查程序集锁。")]
    public class KeyValueConfig
    {
        /// <summary>
        /// As a static constructor this runs once, before the first call into any member of the
        /// class, so AssemblyWork.Check happens ahead of every load or save.
        /// </summary>
        static KeyValueConfig()
        {
            AssemblyWork.Check();
        }
        /// <summary>
        /// 加载配置。
        /// </summary>
        /// <param name="configFileFullName">配置文件的完整名称。</param>
        /// <param name="encryptKeyCode">加密代码。</param>
        /// <param name="type">加载的类型。</param>
        /// <param name="obj">加载的对象。</param>
        private static bool LoadFromFile(string configFileFullName, string encryptKeyCode, Type type, object obj)
        {
            // Any nonzero result from LoadFromXmlFile ends the load with false before any member
            // is touched, so the target keeps all its current values.
            KeyValueXml configXml = new KeyValueXml(encryptKeyCode);
            int result = configXml.LoadFromXmlFile(configFileFullName);
            if (result != 0)
                return false;

            // A null obj selects the static member set, and that same null is then passed to
            // Reflector.SetValue as the target.
            BindingFlags options = obj == null ? Reflector.StaticCriteria : Reflector.InstanceCriteria;
            MemberAttributeInfo[] _memberAttributes = Reflector.FindMembers(options, type, false,typeof(KeyValueConfigAttribute));
            // Returning false here means the file did load but the type has no attributed members,
            // so the result alone does not tell this apart from a load failure.
            if (_memberAttributes == null || _memberAttributes.Length == 0)
                return false;

            KeyValueConfigAttribute _keyValueConfigAttribute;
            Type _type;
            foreach (MemberAttributeInfo _memberAttributeInfo in _memberAttributes)
            {
                if (_memberAttributeInfo.MemberInfo is FieldInfo || _memberAttributeInfo.MemberInfo is PropertyInfo)
                {
                    _keyValueConfigAttribute = _memberAttributeInfo.Attribute as KeyValueConfigAttribute;
                    // A blank Name, including one made only of spaces, is replaced on the
                    // attribute object by the member's name, so a field Port with an unnamed
                    // attribute is looked up under the key Port.
                    if (_keyValueConfigAttribute.Name.Trim() == "")
                    {
                        _keyValueConfigAttribute.Name = _memberAttributeInfo.MemberInfo.Name;
                    }

                    if (_memberAttributeInfo.MemberInfo is FieldInfo)
                        _type = (_memberAttributeInfo.MemberInfo as FieldInfo).FieldType;
                    else
                        _type = (_memberAttributeInfo.MemberInfo as PropertyInfo).PropertyType;

                    // Each member is converted and set inside its own try, so a value that
                    // DataConvert or SetValue rejects leaves that member unchanged, the remaining
                    // members are still loaded, and the method still returns true.
                    try
                    {
                        if (configXml.ContainsKey(_keyValueConfigAttribute.Name))
                        {
                            Reflector.SetValue(_memberAttributeInfo.MemberInfo, obj, DataConvert.GetTypeValue(_type, configXml[_keyValueConfigAttribute.Name]));
                        }
                        else if (_keyValueConfigAttribute.DefaultValue != null)
                        {
                            // With no key in the file, DefaultValue is converted the same way a
                            // file value would be; a null DefaultValue leaves the member as it
                            // was.
                            Reflector.SetValue(_memberAttributeInfo.MemberInfo, obj, DataConvert.GetTypeValue(_type, _keyValueConfigAttribute.DefaultValue));
                        }
                    }
                    catch
                    {
                        //在加载过程中出现异常，跳过去 继续执行操作。
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 保存配置。
        /// </summary>
        /// <param name="configFileFullName">配置文件的完整名称。</param>
        /// <param name="encryptKeyCode">加密代码。</param>
        /// <param name="type">保存的类型。</param>
        /// <param name="obj">保存的对象。</param>
        private static bool SaveToFile(string configFileFullName, string encryptKeyCode, Type type, object obj)
        {
            // The existing file is not read first, so what gets written comes only from the
            // attributed members collected below.
            KeyValueXml configXml = new KeyValueXml(encryptKeyCode);

            BindingFlags options = obj == null ? Reflector.StaticCriteria : Reflector.InstanceCriteria;
            MemberAttributeInfo[] _memberAttributes = Reflector.FindMembers(options, type, false, typeof(KeyValueConfigAttribute));
            if (_memberAttributes == null || _memberAttributes.Length == 0)
                return false;

            KeyValueConfigAttribute _keyValueConfigAttribute;
            object memberValue;
            foreach (MemberAttributeInfo _memberAttributeInfo in _memberAttributes)
            {
                if (_memberAttributeInfo.MemberInfo is FieldInfo || _memberAttributeInfo.MemberInfo is PropertyInfo)
                {
                    _keyValueConfigAttribute = _memberAttributeInfo.Attribute as KeyValueConfigAttribute;
                    if (_keyValueConfigAttribute.Name.Trim() == "")
                    {
                        _keyValueConfigAttribute.Name = _memberAttributeInfo.MemberInfo.Name;
                    }

                    memberValue = Reflector.GetValue(_memberAttributeInfo.MemberInfo, obj);
                    // Null member values are skipped and get no key, so on the next load such a
                    // member takes its DefaultValue, if it has one.
                    if (memberValue != null)
                        configXml[_keyValueConfigAttribute.Name] = DataConvert.GetString(memberValue);
                }
            }

            // The file is written once, after all members are collected, and true is returned
            // whenever SaveToXmlFile returns without throwing.
            configXml.SaveToXmlFile(configFileFullName);
            return true;
        }


        /// <summary>
        /// 从配置文件加载静态变量集合。
        /// </summary>
        /// <param name="configFileFullName">配置文件全路径。</param>
        /// <param name="type">加载的类型。</param>
        /// <param name="encryptKeyCode">加密代码。</param>
        public static bool LoadFromFile(string configFileFullName, Type type, string encryptKeyCode)
        {
            return LoadFromFile(configFileFullName, encryptKeyCode, type, null);
        }

        /// <summary>
        /// 从配置文件中实例变量集合。
        /// </summary>
        /// <param name="configFileFullName">配置文件全路径。</param>
        /// <param name="obj">加载的类型实例。</param>
        /// <param name="encryptKeyCode">加密代码。</param>
        public static bool LoadFromFile(string configFileFullName, object obj, string encryptKeyCode)
        {
            // obj cannot be null here, since its runtime type, not a declared type, decides which
            // instance members are bound.
            return LoadFromFile(configFileFullName, encryptKeyCode, obj.GetType(), obj);
        }

        /// <summary>
        /// 保存静态变量到配置文件中。
        /// </summary>
        /// <param name="configFileFullName">配置文件全路径。</param>
        /// <param name="type">保存的类型。</param>
        /// <param name="encryptKeyCode">加密代码。</param>
        public static bool SaveToFile(string configFileFullName, Type type, string encryptKeyCode)
        {
            return SaveToFile(configFileFullName, encryptKeyCode, type, null);
        }

        /// <summary>
        /// 保存实例变量到配置文件中。
        /// </summary>
        /// <param name="configFileFullName">配置文件全路径。</param>
        /// <param name="obj">保存的类型实例。</param>
        /// <param name="encryptKeyCode">加密代码。</param>
        public static bool SaveToFile(string configFileFullName, object obj, string encryptKeyCode)
        {
            return SaveToFile(configFileFullName, encryptKeyCode,obj.GetType(), obj);
        }
    }
}

using System;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
    [CodeHistory("2006-11-2", "王明")]
    public class KeyValueConfigBase<T> where T : KeyValueConfigBase<T>
    {
        /// <summary>
        /// 单态实例。
        /// </summary>
        private static T instance = null;
        public static T Instance
        {
            get
            {
                // The lazy creation is locked, so threads reading Instance for the first time
                // share one object.
                lock (typeof(KeyValueConfigBase<T>))
                {
                    if (instance == null)
                    {
                        instance = Activator.CreateInstance<T>();
                    }
                }
                return KeyValueConfigBase<T>.instance;
            }
        }

        /// <summary>
        /// 从配置文件中加载对象。
        /// </summary>
        /// <param name="configFileFullName">配置文件的完全路径。</param>
        /// <param name="encryptKeyCode">加密用的秘钥</param>
        /// <returns>是/否成功加载。</returns>
        public bool LoadFromFile(string configFileFullName, string encryptKeyCode)
        {
            // The current object is filled or saved in place, so values stay on the same Instance.
            return KeyValueConfig.LoadFromFile(configFileFullName, this, encryptKeyCode);
        }

        /// <summary>
        /// 将对象保存到配置文件。
        /// </summary>
        /// <param name="configFileFullName">配置文件的完全路径。</param>
        /// <param name="encryptKeyCode">加密用的秘钥</param>
        /// <returns>是/否成功保存。</returns>
        public bool SaveToFile(string configFileFullName, string encryptKeyCode)
        {
            return KeyValueConfig.SaveToFile(configFileFullName, this, encryptKeyCode);
        }
    }
}

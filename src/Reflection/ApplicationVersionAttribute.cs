/*
 * A single-use assembly attribute naming an application and its version, with optional English
 * name, description, publisher and platform text. ToString formats the display name with the
 * version. The Version setter normalises through System.Version and throws a SoftException on text
 * it cannot parse.
 */
using System;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 表示应用软件的版本信息属性类。
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    [CodeHistory("2009-10-8", "王伟")]
    public class ApplicationVersionAttribute : Attribute
    {
        /// <summary>
        /// 应用软件的版本信息属性。
        /// </summary>
        /// <param name="version">应用软件的版本号。</param>
        /// <param name="appCnName">应用软件的中文名称。</param>
        public ApplicationVersionAttribute(string version, string appCnName)
        {
            this.appCnName = appCnName;
            // Assigned through the property, so an invalid version string fails here when the
            // attribute is constructed.
            this.Version = version;
        }

        private string appCnName = "";

        private string appEnName = "";

        private string version = "";

        private string description = "";

        /// <summary>
        /// Default publisher text, kept until the Company property is set.
        /// </summary>
        private string company = "示例软件公司";

        /// <summary>
        /// Default platform text, reported until RunPlatform is set; nothing checks its content.
        /// </summary>
        private string runPlatform = "Windows XP/Windows 2003/Vista/Windows 7";

        /// <summary>
        /// 应用软件的版本号。
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                try
                {
                    // "2.01" is stored as "2.1"; a null or malformed value is rethrown as a
                    // SoftException with DataConvertError.
                    Version v = new Version(value);
                    version = v.ToString();
                }
                catch
                {
                    throw new SoftException(SoftError.DataConvertError, "String", value, "Version", "无法转换");
                }
            }
        }

        /// <summary>
        /// 应用软件的中文名称。
        /// </summary>
        public string AppCnName
        {
            get { return appCnName; }
            set { appCnName = value; }
        }

        /// <summary>
        /// 应用软件的英文名称。
        /// </summary>
        public string AppEnName
        {
            get { return appEnName; }
            set { appEnName = value; }
        }

        /// <summary>
        /// 应用软件的描述信息。
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// 软件出品的公司，默认值为“示例软件公司”。
        /// </summary>
        public string Company
        {
            get { return company; }
            set { company = value; }
        }

        /// <summary>
        /// 软件运行的环境，创建时默认值为“Windows XP/Windows 2003/Vista/Windows 7”。
        /// </summary>
        public string RunPlatform
        {
            get { return runPlatform; }
            set { runPlatform = value; }
        }

        /// <summary>
        /// 返回表示当前 Object 的 String。
        /// 这里的返回值代表着应用软件的版本，其格式一般为 中文名 V1.0.0.0 这样的形式。
        /// </summary>
        /// <returns>表示当前 Object 的 String。</returns>
        public override string ToString()
        {
            return string.Format("{0} V{1}", AppCnName, Version);
        }
    }
}

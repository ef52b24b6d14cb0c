using System;
using System.Text;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 表示程序集版本说明属性类。可以出现多次，用于反射并按代码中的出现顺序取出。
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
    [CodeHistory("2009-9-15", "王伟")]
    public sealed class VersionReadmeAttribute : Attribute, IComparable<VersionReadmeAttribute>
    {
        private string version = "";

        private string modifier = "";

        private string date = "";

        private string description = "";

        /// <summary>
        /// 初始化版本说明属性。版本描述信息为空串。
        /// </summary>
        /// <param name="version">版本号</param>
        /// <param name="date">版本日期</param>
        /// <param name="modifier">修改人</param>
        public VersionReadmeAttribute(string version, string date, string modifier)
        {
            // Setter validation makes a bad version or date throw during GetCustomAttributes,
            // which CheckCodeReadme reports with the assembly name.
            this.Version = version;
            this.Modifier = modifier;
            this.Date = date;
            this.Description = "";
        }

        /// <summary>
        /// 初始化版本说明属性。
        /// </summary>
        /// <param name="version">版本号</param>
        /// <param name="date">版本日期</param>
        /// <param name="modifier">修改人</param>
        /// <param name="descriptions">版本描述信息</param>
        public VersionReadmeAttribute(string version, string date, string modifier, params string[] descriptions)
        {
            this.Version = version;
            this.Modifier = modifier;
            this.Date = date;
            // Descriptions are joined one per line; with none supplied, Description stays "".
            if ((descriptions != null) && (descriptions.Length > 0))
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < descriptions.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(descriptions[i]);
                }
                this.Description = sb.ToString();
            }
        }

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                try
                {
                    Version v = new Version(value);
                    // Stored in normalised form so that CheckCodeReadme can compare it with the
                    // assembly version.
                    version = v.ToString();
                }
                catch { throw new SoftException(SoftError.DataConvertError, "String", value, "Version", "无法转换"); }
            }
        }

        /// <summary>
        /// 修改人
        /// </summary>
        public string Modifier
        {
            get { return modifier; }
            set { modifier = value; }
        }

        /// <summary>
        /// 版本日期
        /// </summary>
        public string Date
        {
            get { return date; }
            set
            {
                DateTime dt;
                // Parsing follows the current culture, and the result is stored as yyyy-MM-dd.
                if (DateTime.TryParse(value, out dt))
                {
                    date = dt.ToString("yyyy-MM-dd");
                    return;
                }
                throw new SoftException(SoftError.DataConvertError, "String", value, "DateTime", "无法转换");
            }
        }

        /// <summary>
        /// 版本描述信息
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// 返回表示当前 Object 的 String。其中包括版本号、日期、修改人和描述信息。
        /// </summary>
        /// <returns>表示当前 Object 的 String。</returns>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// 返回表示当前 Object 的 String。指定其中是否包包括修改人。
        /// </summary>
        /// <param name="withModifier">是否包含修改人信息</param>
        /// <returns>表示当前 Object 的 String。</returns>
        public string ToString(bool withModifier)
        {
            StringBuilder result = new StringBuilder();
            result.AppendFormat("版本：{0}", Version);
            result.AppendLine();
            result.AppendFormat("日期：{0}", Date);
            result.AppendLine();
            if (withModifier)
            {
                result.AppendFormat("修改人：{0}", Modifier);
                result.AppendLine();
            }
            result.Append("描述：");
            result.AppendLine();
            result.Append(Description);
            return result.ToString();
        }

        /// <summary>
        /// 将当前实例与同一类型的另一对象进行比较，并返回一个整数，该整数指示当前实例在排序顺序中的位置是在另一个对象之前、之后还是与其位置相同。
        /// </summary>
        /// <param name="other">与此实例进行比较的对象。</param>
        /// <returns>一个值，该值指示要比较的对象的相对顺序。 返回值的含义如下表所示。值： 小于零、 此实例在排序顺序中位于 other 之前。 ；零-此实例出现在排序顺序中与 other 相同的位置。 ；大于零、此实例在排序顺序中位于 other 之后。</returns>
        public int CompareTo(VersionReadmeAttribute other)
        {
            // Orders only by version, and the highest version sorts last. CheckCodeReadme treats
            // the last entry as the current version.
            Version a = new Version(Version);
            Version b = new Version(other.Version);
            if (a > b)
            {
                return 1;
            }
            else if (a < b)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}

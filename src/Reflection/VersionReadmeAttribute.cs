/*
 * Describes one release of an assembly, with as many of these allowed per assembly as needed, each
 * holding a version number, a date, a modifier and a multi-line description. Both constructors go
 * through the version and date setters, which parse and normalize their input and throw
 * SoftException when it cannot be parsed. A bad value therefore surfaces when the attribute is
 * built, for example when it is read through reflection. ToString lays the fields out as labeled
 * lines, and CompareTo orders instances by numeric version so a list of them can be sorted.
 */
using System;
using System.Text;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 版本说明。
    /// </summary>
    [CodeHistory("2009-10-2", "王华")]
    [CodeHistory("2009-9-15", "王伟")]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class VersionReadmeAttribute : Attribute, IComparable<VersionReadmeAttribute>
    {
        /// <summary>
        /// 版本号。
        /// </summary>
        private string version = "";
        /// <summary>
        /// 修改人。
        /// </summary>
        private string modifier = "";
        /// <summary>
        /// 日期。
        /// </summary>
        private string date = "";
        /// <summary>
        /// 描述。
        /// </summary>
        private string description = "";

        /// <summary>
        /// 构造一个版本说明对象。
        /// </summary>
        /// <param name="version">版本号。</param>
        /// <param name="date">时间。</param>
        /// <param name="modifier">修改人。</param>
        public VersionReadmeAttribute(string version, string date, string modifier)
        {
            this.Version = version;
            this.Modifier = modifier;
            this.Date = date;
            this.Description = "";
        }
        /// <summary>
        /// 构造一个版本说明对象。
        /// </summary>
        /// <param name="version">版本号。</param>
        /// <param name="date">时间。</param>
        /// <param name="modifier">修改人。</param>
        /// <param name="descriptions">描述。</param>
        public VersionReadmeAttribute(string version, string date, string modifier, params string[] descriptions)
        {
            this.Version = version;
            this.Modifier = modifier;
            this.Date = date;

            // With no descriptions the field keeps its initial empty string; otherwise the items
            // are joined with a line break between them, so "a" and "b" become a, a line break,
            // then b, with no trailing break.
            if (descriptions != null && descriptions.Length > 0)
            {
                StringBuilder strb = new StringBuilder();
                for (int i = 0; i < descriptions.Length; i++)
                {
                    if (i > 0)
                        strb.AppendLine();
                    strb.Append(descriptions[i]);
                }
                this.Description = strb.ToString();
            }
        }

        /// <summary>
        /// 版本号。
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                try
                {
                    // System.Version needs two to four dot-separated numeric parts, so "1" or
                    // "1.x" throw and become SoftException, while "01.2" is stored as "1.2".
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
        /// 修改人。
        /// </summary>
        public string Modifier
        {
            get
            {
                return modifier;
            }
            set
            {
                modifier = value;
            }
        }
        /// <summary>
        /// 日期。
        /// </summary>
        public string Date
        {
            get
            {
                return date;
            }
            set
            {
                DateTime d;
                // DateTime.TryParse uses the current culture, so which inputs are accepted can
                // change with it; the stored text always has the year-month-day layout with
                // dashes, and any time part is dropped.
                if (DateTime.TryParse(value, out d))
                {
                    date = d.ToString("yyyy-MM-dd");
                    return;
                }
                throw new SoftException(SoftError.DataConvertError, "String", value, "DateTime", "无法转换");
            }
        }
        /// <summary>
        /// 描述。
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// 获取版本说明。
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// 获取当前实例的字符串格式。
        /// </summary>
        /// <param name="withModifier">是否带有修改人。</param>
        public string ToString(bool withModifier)
        {
            StringBuilder strb = new StringBuilder();
            strb.AppendFormat("版本：{0}", this.Version);
            strb.AppendLine();
            strb.AppendFormat("日期：{0}", this.Date);
            strb.AppendLine();
            // withModifier false drops only the modifier line; the description label always gets
            // its own line, with the description text below it.
            if (withModifier)
            {
                strb.AppendFormat("修改人：{0}", this.Modifier);
                strb.AppendLine();
            }
            strb.Append("描述：");
            strb.AppendLine();
            strb.Append(this.Description);

            return strb.ToString();
        }

        #region IComparable<VersionReadmeAttribute> 成员

        public int CompareTo(VersionReadmeAttribute other)
        {
            // Each Version is parsed again from the stored, already normalized text, and the
            // comparison goes part by part numerically, so "1.10" sorts after "1.9", unlike an
            // ordinal string comparison.
            Version v1 = new Version(this.Version);
            Version v2 = new Version(other.Version);

            if (v1 > v2)
            {
                return 1;
            }
            else if (v1 < v2)
            {
                return -1;
            }

            return 0;
        }

        #endregion
    }
}

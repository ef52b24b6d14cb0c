/*
 * Attribute that records one change to a type or member: a date, who made it and a free-text
 * description, with several allowed on one target and none inherited. The date is parsed and
 * stored as yyyy-MM-dd, which lets CompareTo order entries by plain string comparison. ToString
 * renders an entry as labelled lines, optionally without the modifier and with the member it
 * belongs to once MemberInfo has been set from within the assembly.
 */
using System;
using System.Text;
using System.Reflection;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 代码修改历史特性类，用于标记目标的修改历史，可标记多个。
    /// </summary>
    [CodeHistory("2009-10-1", "王明")]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | 
        AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method 
        | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | 
        AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    public class CodeHistoryAttribute : Attribute, IComparable<CodeHistoryAttribute>
    {
        /// <summary>
        /// Set only from inside this assembly through the internal setter; while it stays null,
        /// ToString leaves out the location line.
        /// </summary>
        private MemberInfo memberInfo;

        private string modifier = "";
        private string date = "";
        private string description = "";

        public CodeHistoryAttribute(string date, string modifier)
        {
            this.Date = date;
            this.Modifier = modifier;
        }

        /// <summary>
        /// Several descriptions are joined with line breaks and none after the last; a call with
        /// just two arguments binds to the constructor above, leaving Description empty.
        /// </summary>
        public CodeHistoryAttribute(string date, string modifier, params string[] descriptions)
        {
            this.Date = date;
            this.Modifier = modifier;
            if (descriptions != null && descriptions.Length > 0)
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
        /// 修改人。
        /// </summary>
        public string Modifier
        {
            get { return modifier; }
            set { modifier = value; }
        }
        /// <summary>
        /// 日期。
        /// </summary>
        public string Date
        {
            get { return this.date; }
            set 
            {
                DateTime dt;
                // Any text DateTime.TryParse accepts under the current culture is normalized, so a
                // single-digit month or day gains a leading zero; unparsable text throws
                // SoftException, which for an attribute surfaces when the attribute is read.
                if (DateTime.TryParse(value, out dt))
                {
                    this.date = dt.ToString("yyyy-MM-dd");
                }
                else
                {
                    throw new SoftException(SoftError.DataConvertError, "String", value, "DateTime", "无法转换");   
                } 
            }
        }
        /// <summary>
        /// 描述。
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// 修改的成员信息。
        /// </summary>
        public MemberInfo MemberInfo
        {
            get { return memberInfo; }
            internal set { memberInfo = value; }
        }

        /// <summary>
        /// 转换为字符串格式。
        /// </summary>
        /// <returns>包含修改人的字符串。</returns>
        public override string ToString()
        {
            return this.ToString(true);
        }

        public string ToString(bool withModifier)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("日期：{0}", Date); sb.AppendLine();
            if (withModifier)
            {
                sb.AppendFormat("修改人：{0}", Modifier); sb.AppendLine();
            }
            if (this.MemberInfo != null)
            {
                sb.AppendFormat("位置：{0}", this.MemberInfo.ToString()); sb.AppendLine();
            }
            // The description label is always written, even when Description is empty.
            sb.Append("描述：");sb.AppendLine(); sb.Append(Description);
            return sb.ToString();
        }

        public int CompareTo(CodeHistoryAttribute other)
        {
            // Both dates are zero-padded yyyy-MM-dd, so string order equals date order and sorting
            // these attributes puts them in time order.
            return string.Compare(this.Date, other.Date, true);
        }
    }
}

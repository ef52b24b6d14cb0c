/*
 * An immutable, serializable description of one enum member: its value, a name, a description and
 * an extra tag object. Instances are created inside this assembly and read through get-only
 * properties.
 */
using System;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 枚举类中某个枚举项的解释。
    /// </summary>
    [Serializable]
    [CodeHistory("2006-7-30", "王伟")]
    [CodeHistory("2007-8-27", "王伟", "使该类可序列化。")]
    public class EnumValueExplanation
    {
        private System.Enum enumValue;

        private string name = "";

        private string description = "";

        private object tag;

        /// <summary>
        /// Values are stored exactly as given, with no checks; only code in this assembly can
        /// construct instances.
        /// </summary>
        internal EnumValueExplanation(System.Enum enumValue, string name, string description, object tag)
        {
            this.enumValue = enumValue;
            this.name = name;
            this.description = description;
            this.tag = tag;
        }

        /// <summary>
        /// 枚举值
        /// </summary>
        public System.Enum EnumValue
        {
            get { return enumValue; }
        }

        /// <summary>
        /// 枚举值的整数值
        /// </summary>
        public int EnumInt32Value
        {
            get
            {
                try
                {
                    // Converts through IConvertible with no format provider. A null enumValue, or
                    // a value beyond the Int32 range such as a large ulong member, throws and
                    // returns -1.
                    return (enumValue as IConvertible).ToInt32(null);
                }
                catch { return -1; }
            }
        }

        /// <summary>
        /// 枚举项的名称
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 枚举项的描述
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// 枚举项的附加信息
        /// </summary>
        public object Tag
        {
            get { return tag; }
        }
    }
}

using System;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 解释属性。
    /// </summary>
    [Serializable]
    [CodeHistory("2006-7-30", "王华")]
    [CodeHistory("2007-8-27", "王华", "使该类可序列化。")]
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ExplanationAttribute : Attribute
    {
        /// <summary>
        /// 名称。
        /// </summary>
        private string name = "";
        /// <summary>
        /// 描述。
        /// </summary>
        private string description = "";
        /// <summary>
        /// 附加的数据。
        /// </summary>
        private object tag;
        /// <summary>
        /// 初始化一个解释属性对象。
        /// </summary>
        /// <param name="name">名称。</param>
        /// <param name="description">描述。</param>
        /// <param name="tag">附加的信息。</param>
        public ExplanationAttribute(string name,string description,object tag)
        {
            // Name is fixed at construction, while Description and Tag stay settable. The
            // one-argument constructor uses the name as the description as well.
            this.name = name;
            this.description = description;
            this.tag = tag;
        }
        /// <summary>
        /// 初始化一个解释属性对象。
        /// </summary>
        /// <param name="name">名称。</param>
        /// <param name="description">描述。</param>
        public ExplanationAttribute(string name, string description)
            : this(name, description, null)
        { }
        /// <summary>
        /// 初始化一个解释属性对象。
        /// </summary>
        /// <param name="name">名称。</param>
        public ExplanationAttribute(string name)
            : this(name, name)
        { }
        /// <summary>
        /// 名称。
        /// </summary>
        public string Name
        {
            get
            {
                return name;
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
        /// 附加的标记/数据。
        /// </summary>
        public object Tag
        {
            get
            {
                return tag;
            }
            // Tag must itself be serializable for a serialized instance of this class to keep it.
            set
            {
                tag = value;
            }
        }
    }
}

/*
 * Marks a method, property or field as not supported, optionally with text saying why; one per
 * member, inherited by overrides, with the text read back through Explanation.
 */
using System;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 不支持特性，用于标记该功能不被支持。
    /// </summary>
    [Serializable]
    [CodeHistory("2009-9-9", "王明")]
    [AttributeUsage(AttributeTargets.Method
        | AttributeTargets.Property | AttributeTargets.Field,
        AllowMultiple = false, Inherited = true)]
    public sealed class NonsupportAttribute : Attribute
    {
        private string explanation = "";

        /// <summary>
        /// The parameterless form chains to the other constructor with an empty explanation.
        /// </summary>
        public NonsupportAttribute()
            : this("")
        {
        }

        /// <summary>
        /// 带说明文字的构造函数。
        /// </summary>
        /// <param name="explanation">不支持的说明文字。</param>
        public NonsupportAttribute(string explanation)
        {
            this.explanation = explanation;
        }

        /// <summary>
        /// 不支持的说明文字。
        /// </summary>
        public string Explanation
        {
            get { return explanation; }
        }
    }
}

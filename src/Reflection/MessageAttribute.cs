/*
 * Attaches a message text and a MessageLevel to a field, such as an enum member, which is the only
 * target its AttributeUsage allows. It also records at construction how many format arguments the
 * text takes, and Messages uses that ArgumentCount to check calls before formatting.
 */
using System;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 消息属性。
    /// </summary>
    [CodeHistory("2006-7-30", "王华")]
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class MessageAttribute : Attribute
    {
        /// <summary>
        /// 消息文本。
        /// </summary>
        private string message = "";
        /// <summary>
        /// 参数个数。
        /// </summary>
        private int argumentCount = 0;
        /// <summary>
        /// 消息级别。
        /// </summary>
        private MessageLevel level = MessageLevel.Unclassified;

        /// <summary>
        /// 初始化消息属性对象。
        /// </summary>
        /// <param name="message">消息文本。</param>
        /// <param name="level">消息级别。</param>
        public MessageAttribute(string message, MessageLevel level)
        {
            this.message = message;
            this.level = level;
            // ArgumentCount is fixed here from the text, for example 2 for "{1} of {0}", and it
            // stays accurate because Message has no setter; a text the counter cannot parse gets
            // 0.
            argumentCount = Messages.GetFormatStringArgumentCount(message);
        }
        /// <summary>
        /// 初始化消息属性对象。
        /// </summary>
        /// <param name="message">消息文本。</param>
        public MessageAttribute(string message)
            : this(message, MessageLevel.Unclassified)
        { }

        /// <summary>
        /// 消息文本。
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
        }
        /// <summary>
        /// 参数个数。
        /// </summary>
        public int ArgumentCount
        {
            get
            {
                return argumentCount;
            }
        }
        /// <summary>
        /// 消息级别。
        /// </summary>
        public MessageLevel Level
        {
            get
            {
                return level;
            }
            set
            {
                // Only Level can change after construction; the text and its argument count
                // cannot.
                level = value;
            }
        }
    }
}

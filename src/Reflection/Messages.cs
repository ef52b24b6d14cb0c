/*
 * Turns enum values into formatted message text and levels taken from the MessageAttribute on each
 * enum member. Messages are read lazily. GetMessage and GetLevel look up a key made of the enum
 * type's full name, a dot and the member name. On a miss they run ExtractMessages for the whole
 * enum type, which fills the shared dictionary. All reads and writes of that dictionary happen
 * under a lock on typeof(Messages), and ExtractMessages can also be called directly to load an
 * enum type ahead of time. Missing messages and argument-count mismatches come back as fixed
 * prompt strings.
 */
using System;
using System.Collections.Generic;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 消息的工作类。
    /// </summary>
    /// <remarks>消息文本为正数，往往是警示(Warning)的信息，属于可接受的事件结果；消息文本为负数，往往是错误(Error)的信息，属于不可接受的事件结果。
    /// <para>在消息中使用格式{0}，参数从零开始增加。</para></remarks>
    [CodeHistory("2006-7-30", "王华")]
    [CodeHistory("2006-9-28", "王华", "对于将数组和字典对象替换为相对应的泛型对象，有利于提高性能。")]
    [CodeHistory("2009-10-1", "王华", "增加了静态构造函数,利用AssemblyLock.Check()检查程序集锁。")]
    public static class Messages
    {
        /// <summary>
        /// 没有相应的消息或提示文本。
        /// </summary>
        private const string noMessagePrompt = "对不起，没有相应的消息或提示文本。";
        /// <summary>
        /// 消息或提示文本的格式或参数个数不正确。
        /// </summary>
        private const string errorMessagePrompt = "对不起，消息或提示文本的格式或参数个数不正确。";

        /// <summary>
        /// 消息集合。
        /// </summary>
        private static Dictionary<string, MessageAttribute> messages = new Dictionary<string, MessageAttribute>(StringComparer.Ordinal);

        /// <summary>
        /// Runs AssemblyWork.Check once, before the first call into the class.
        /// </summary>
        static Messages()
        {
            AssemblyWork.Check();
        }
        #region internal static int GetFormatStringArgumentCount(string formatString)
        /// <summary>
        /// 获取格式化字符串中格式参数{0}的数目。
        /// </summary>
        /// <param name="formatString">格式化字符串。</param>
        internal static int GetFormatStringArgumentCount(string formatString)
        {
            // The count is the highest placeholder's index plus one, so "{1} of {0}" gives 2.
            // An alignment or format specifier such as "{0:N2}" is cut off the index, and an
            // escaped "{{" is skipped. Unmatched braces make Convert throw and the count 0.
            try
            {
                int result = 0;
                int offset = formatString.IndexOf('{');
                // The post-increment compares the old offset, so -1 from IndexOf ends the loop,
                // while a found brace moves offset to the character just after it.
                while (offset++ >= 0)
                {
                    if (formatString[offset] == '{')
                    {
                        offset = formatString.IndexOf('{', offset + 1);
                        continue;
                    }
                    int offset2 = formatString.IndexOfAny(new char[] { '}', ',', ':' }, offset);
                    // For "{1} of {0}" this step gives 2 at the first placeholder and then max(2,
                    // 1) = 2 at the second.
                    result = Math.Max(result, Convert.ToInt32(formatString.Substring(offset, offset2 - offset)) + 1);
                    offset = formatString.IndexOf('{', offset2);
                }
                return result;
            }
            catch
            {
                return 0;
            }
        }
        #endregion

        #region private static string FormatMessage(string message, params object[] args)
        /// <summary>
        /// 格式化消息。
        /// </summary>
        /// <param name="message">消息文本。</param>
        /// <param name="args">参数。</param>
        private static string FormatMessage(string message, params object[] args)
        {
            try
            {
                // string.Format throws on a malformed text or on an index past the end of args,
                // and that case becomes errorMessagePrompt instead.
                return string.Format(message, args);
            }
            catch
            {
                return errorMessagePrompt;
            }
        }
        #endregion

        #region public static void ExtractMessages(Type messagesEnumType)
        /// <summary>
        /// 提取指定消息枚举类型中的所有消息。
        /// </summary>
        /// <param name="messagesEnumType">消息枚举类型。</param>
        public static void ExtractMessages(Type messagesEnumType)
        {
            // This is the same lock that GetMessage and GetLevel hold, and Monitor locks are
            // re-entrant, so their nested call into this method does not block.
            lock (typeof(Messages))
            {
                MessageAttribute attribute;
                foreach (Enum messageEnum in Enum.GetValues(messagesEnumType))
                {
                    // Enum values without a MessageAttribute get no entry, so each later lookup of
                    // such a value repeats this extraction and ends with noMessagePrompt or
                    // Unclassified.
                    attribute = Reflector.FindAttribute(messageEnum, typeof(MessageAttribute)) as MessageAttribute;
                    if (attribute != null)
                    {
                        // An aliased value repeats its name; the members after it are still read.
                        if (messages.ContainsKey(messagesEnumType.FullName + "." + messageEnum.ToString()))
                            continue;
                        else
                            messages[messagesEnumType.FullName + "." + messageEnum.ToString()] = attribute;
                    }
                } 
            }
        }
        #endregion

        #region public static string GetMessage(Enum messageEnum, params object[] args)
        /// <summary>
        /// 获取消息。
        /// </summary>
        /// <param name="messageEnum">消息枚举。</param>
        /// <param name="args">参数。</param>
        public static string GetMessage(Enum messageEnum, params object[] args)
        {
            lock (typeof(Messages))
            {
                // Extraction covers the whole enum type, so after one miss every attributed member
                // of that type is cached for later calls.
                if (!messages.ContainsKey(messageEnum.GetType().FullName + "." + messageEnum.ToString()))
                    ExtractMessages(messageEnum.GetType());

                MessageAttribute attribute;
                messages.TryGetValue(messageEnum.GetType().FullName + "." + messageEnum.ToString(), out attribute);
                if (attribute == null)
                    return noMessagePrompt;
                // The argument count must match exactly: a text counted at 2 rejects one or three
                // arguments, and a text counted at 0 accepts only a call with none.
                if (args.Length != attribute.ArgumentCount)
                    return errorMessagePrompt;

                return FormatMessage(attribute.Message, args);
            }
        }
        #endregion
        #region public static MessageLevel GetLevel(Enum messageEnum)
        /// <summary>
        /// 获取消息的级别。
        /// </summary>
        /// <param name="messageEnum">消息枚举。</param>
        public static MessageLevel GetLevel(Enum messageEnum)
        {
            lock (typeof(Messages))
            {
                if (!messages.ContainsKey(messageEnum.GetType().FullName + "." + messageEnum.ToString()))
                    ExtractMessages(messageEnum.GetType());

                MessageAttribute attribute;
                messages.TryGetValue(messageEnum.GetType().FullName + "." + messageEnum.ToString(), out attribute);
                // Both an unknown value and a value without an attribute come back as
                // Unclassified, the same result as an attribute given no level.
                if (attribute == null)
                    return MessageLevel.Unclassified;

                return attribute.Level;
            }
        } 
        #endregion
    }
}

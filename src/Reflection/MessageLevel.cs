/*
 * Ranks message severity as integers from Debug 0 up to Critical 4, and SoftError tags its Unknown
 * member with Unclassified.
 */
namespace LORDELIX.Reflection
{
    [Explanation("消息等级")]
    [CodeHistory("2006-7-30", "王明")]
    public enum MessageLevel
    {
        [Explanation("调试信息")]
        Debug = 0,
        [Explanation("信息提示")]
        Info = 1,
        [Explanation("警告")]
        Warning = 2,  
        [Explanation("错误")]
        Error = 3,
        [Explanation("严重错误")]
        Critical = 4,
        /// <summary>
        /// Numbered above Critical, so a plain numeric comparison of levels ranks it highest.
        /// </summary>
        [Explanation("未分类")]
        Unclassified = 5
    }
}

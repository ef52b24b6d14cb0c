using System;
using LORDELIX.Reflection;

namespace LORDELIX
{
    /// <summary>
    /// 系统常用值及操作的工作类。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public static class OSMethod
    {
        /// <summary>
        /// 表示“没有日期”的空日期值。
        /// </summary>
        public static readonly DateTime EmptyDateTime = DateTime.MinValue;

        /// <summary>
        /// 判断指定的日期是否为空日期值。
        /// </summary>
        /// <param name="dateTime">日期。</param>
        /// <returns>是否为空日期值。</returns>
        public static bool IsEmptyDateTime(DateTime dateTime)
        {
            return dateTime == EmptyDateTime;
        }
    }
}

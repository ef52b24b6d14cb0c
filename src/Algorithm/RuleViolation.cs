/*
 * Holds one validation failure as an error message plus the name of the member it concerns; the
 * one-argument constructor sets MemberName to an empty string rather than null, and both
 * properties stay writable after construction.
 */
using LORDELIX.Reflection;

namespace LORDELIX.Algorithm
{
    /// <summary>
    /// 验证规则违规词。
    /// </summary>
    [CodeHistory("2011-3-14", "王华")]
    public class RuleViolation
    {
        /// <summary>
        /// 为了确保数据的正确性，建议生成规则违规词时应使用该方法。
        /// </summary>
        public RuleViolation(string errorMessage)
            : this(errorMessage, "")
        { }
        /// <summary>
        /// 为了确保数据的正确性，建议生成规则违规词时应使用该方法。
        /// </summary>
        public RuleViolation(string errorMessage, string memberName)
        {
            ErrorMessage = errorMessage;
            MemberName = memberName;
        }

        public string MemberName
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }
    }
}

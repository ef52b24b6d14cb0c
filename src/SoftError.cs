using LORDELIX.Reflection;

namespace LORDELIX
{
	/// <summary>
	/// 软件基本错误
	/// </summary>				
	[CodeHistory("2009-10-1", "王明")]
	[Explanation("软件基本错误")]
    public enum SoftError
    {
        /// <summary>
        /// 未知错误
        /// </summary>
        [Message("未知错误", Level = MessageLevel.Unclassified)]
        [Explanation("未知错误")]
        Unknown = 0x0000,
        /// <summary>
		/// 自定义错误
		/// </summary>
        [Explanation("自定义错误")]
        [Message("{0}", Level = MessageLevel.Error)]
        DeveloperError = 0x0001,
        /// <summary>
		/// 无效的参数
		/// </summary>
        [Explanation("无效的参数")]
        [Message("参数 {0} 值无效或不符合要求。{1}", MessageLevel.Error)]
        InvalidParameter = 0x0002,
        /// <summary>
		/// 参数为null
		/// </summary>
        [Explanation("参数为null")]
        [Message("参数 {0} 是null值 (在这里不允许该参数为null值)。", MessageLevel.Error)]
        NullParameter = 0x0003,
        /// <summary>
		/// 字符串参数为""
		/// </summary>
        [Message("字符串参数 {0} 是空值，即为\"\" (在这里不允许该参数为空值)。", MessageLevel.Error)]
        [Explanation("字符串参数为\"\"")]
        StringParameterIsEmpty = 0x0004,
        /// <summary>
        /// 数据转换错误
        /// </summary>
        [Message("数据转换错误，从类型 {0} 的值 {1} 试图转换为类型 {2} 时出错。原因：{3}", MessageLevel.Error)]
        [Explanation("数据转换错误")]
        DataConvertError = 0x0005,
        /// <summary>
        /// 参数类型错误
        /// </summary>
        [Explanation("参数类型错误")]
        [Message("参数 {0} 类型不符合要求，系统要求是 {1} 类型，而目前该参数是 {2} 类型。", MessageLevel.Error)]
        ObjectParameterTypeError = 0x0006,
        /// <summary>
		/// 值为null
		/// </summary>
        [Message("{0} 是null值 (在这里不允许 {0} 为null值)。", MessageLevel.Error)]
        [Explanation("不能为null值")]
        NullValue = 0x0007,
		/// <summary>
		/// 无效值
		/// </summary>
        [Explanation("无效值")]
        [Message("{0} 值无效。 {1}", MessageLevel.Error)]
        InvalidValue = 0x0008,
    }
}

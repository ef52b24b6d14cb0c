using LORDELIX.Reflection;

namespace LORDELIX.IO
{
	/// <summary>
	/// 日志文件命名方式
	/// </summary>
	[CodeHistory("2006-7-30", "王明")]
	[Explanation("日志文件命名方式")]
	public enum LogFileNameMode
	{
		/// <summary>
		/// 用户自定义
		/// </summary>
		[Explanation("用户自定义")]
		UserDefined = 0,
		/// <summary>
		/// 一年一个日志文件
		/// </summary>
		[Explanation("一年一个日志文件")]
		Year,
		/// <summary>
		/// 一个月一个日志文件
		/// </summary>
		[Explanation("一个月一个日志文件")]
		Month,
		/// <summary>
		/// 每天一个日志文件
		/// </summary>
		[Explanation("每天一个日志文件")]
		Day,
		/// <summary>
		/// 一小时一个日志文件
		/// </summary>
		[Explanation("一小时一个日志文件")]
		Hour,
		/// <summary>
		/// 每分钟一个日志文件
		/// </summary>
		[Explanation("每分钟一个日志文件")]
		Minute
	}
}

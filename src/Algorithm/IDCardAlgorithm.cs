using System;
using LORDELIX.Reflection;

namespace LORDELIX.Algorithm
{
	/// <summary>
	/// 身份证验证错误
	/// </summary>
	[Flags]
	[CodeHistory("2007-6-20", "王明")]
	[Explanation("身份证验证错误")]	
	public enum IDCardError
	{
		/// <summary>
		/// 长度错误
		/// </summary>
		[Explanation("长度错误", "长度不是15或18位。")]
		Lenght = 0x0001,
		/// <summary>
		/// 行政区号错误
		/// </summary>
		[Explanation("行政区号错误", "行政区划的号码不是正确的号码。")]
		Canton = 0x0002,
		/// <summary>
		/// 出生日期错误
		/// </summary>
		[Explanation("出生日期错误", "如出生日期的日期大于当前日期或月份大于12或日大于31等。")]
		Birthday = 0x0004,
		/// <summary>
		/// 顺序号错误
		/// </summary>
		[Explanation("顺序号错误", "顺序号为奇数男性,偶数女性,否则视为错误。")]
		OrderNumber = 0x0008,
		/// <summary>
		/// 校验位错误
		/// </summary>
		[Explanation("校验位错误", "校验位错误。")]
		Checkout = 0x0010,
        /// <summary>
        /// 号码中有非法字符
        /// </summary>
        [Explanation("号码中有非法字符", "号码中有非法字符。")]
        Character = 0x0020,
	}

	/// <summary>
	/// 身份证长度的枚举
	/// </summary>
	[CodeHistory("2007-6-20", "王明")]
	[Explanation("身份证长度", "身份证长度的枚举")]
	public enum IDCardLenght
	{
		/// <summary>
		/// 错误的长度
		/// </summary>
		[Explanation("错误的长度")]
		ICCardError = 0,
		/// <summary>
		/// 15位身份证号
		/// </summary>
		[Explanation("15位身份证号")]
		IDCard15 = 15,
		/// <summary>
		/// 18位身份证号
		/// </summary>
		[Explanation("18位身份证号")]
		IDCard18 = 18,
	}
}

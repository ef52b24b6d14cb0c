using System;
using System.Text;
using LORDELIX.Reflection;

namespace LORDELIX
{
	/// <summary>
	/// 软件异常类。
	/// </summary>
	[CodeHistory("2010-10-12", "张三", "修正了非枚举定义的该对象的ToString()操作出错的BUG。")]
	[CodeHistory("2006-7-30", "张三")]
	public class SoftException : ApplicationException
	{
		/// <summary>
		/// Any enum value may serve; Messages maps it to both text and level.
		/// </summary>
		private Enum error;//取得错误的原因编码。
		/// <summary>
		/// 受保护的构造函数，防止直接建立基本的异常。
		/// </summary>
		/// <param name="error">错误原因编码。</param>
		/// <param name="msg">异常的信息。</param>
		/// <param name="e">异常的来源。</param>
		protected SoftException(Enum error, string msg, Exception e)
			: base(msg, e)
		{
			// Every public constructor ends here. SoftException(string) keeps its text as the
			// message under SoftError.DeveloperError, while SoftException(Exception, string)
			// passes the text as an argument to Messages.GetMessage for DeveloperError.
			this.error = error;
		}

		/// <summary>
		/// 受保护的构造函数，防止直接建立基本的异常。
		/// </summary>
		/// <param name="error">错误原因编码。</param>
		/// <param name="msg">信息。</param>
		protected SoftException(Enum error, string msg)
			: this(error, msg, null)
		{
		}

		/// <summary>
		/// 异常的原因编码。
		/// </summary>
		public Enum Error
		{
			get
			{
				return error;
			}
		}

		/// <summary>
		/// 错误信息的级别。
		/// </summary>
		public MessageLevel MessageLevel
		{
			get
			{
				// The level is looked up on every read, not stored, so it follows the current
				// Messages mapping.
				return Messages.GetLevel(error);
			}
		}

		/// <summary>
		/// 输出对象的信息。
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder str = new StringBuilder();
			// The plain message comes first so it can be read without the stack trace.
			str.Append("异常: " + this.Message);
			str.Append(Environment.NewLine);
			str.Append(base.ToString());
			// Walks the whole inner chain, appending each exception's text in order from outermost
			// to innermost.
			for (Exception e = this.InnerException; e != null; e = e.InnerException)
			{
				str.Append(e.ToString());
			}

			return str.ToString();
		}

		/// <summary>
		/// 构造函数。以消息的错误类型建立消息的异常类，该异常类包含相应的信息。
		/// </summary>
		/// <param name="origin">原始异常。给出该异常的原始异常对象。</param>
		/// <param name="error">消息的错误类型。</param>
		/// <param name="args">若有错误描述，用于输出异常时填入描述参数的字段。</param>
		public SoftException(Exception origin, Enum error, params object[] args)
			: this(error, Messages.GetMessage(error, args), origin)
		{

		}

		/// <summary>
		/// 构造函数。以否定字符串mark标记异常原因。
		/// </summary>
		/// <param name="origin">原始异常。给出该异常的原始异常对象。</param>
		/// <param name="msg">描述异常的数据存储字段格式。如果有错误描述，用于输出异常时填入描述参数。</param>
		/// <param name="args">用于输出异常时填入描述参数的字段。</param>
		public SoftException(Exception origin, string msg, params object[] args)
			: this(origin, String.Format(msg, args))
		{
		}

		/// <summary>
		/// 构造函数。以消息的错误类型建立消息的异常类，该异常类包含相应的信息。
		/// </summary>
		/// <param name="error">消息的错误类型。</param>
		/// <param name="args">若有错误描述，用于输出异常时填入描述参数的字段。</param>
		public SoftException(Enum error, params object[] args)
			: this(error, Messages.GetMessage(error, args))
		{
		}

		/// <summary>
		/// 构造函数。原始异常之e及错误信息mark、args。
		/// </summary>
		/// <param name="origin">原始异常。给出该异常的原始异常对象。</param>
		/// <param name="msg">描述异常的数据存储字段格式。如果有错误描述，用于输出异常时填入描述参数。</param>
		public SoftException(Exception origin, string msg)
			: this(origin, SoftError.DeveloperError, msg)
		{
		}

		/// <summary>
		/// 构造函数。构造一个带否定字符串mark标记异常原因。
		/// 如果有错误描述，请在mark中填入描述参数
		/// </summary>
		/// <param name="msg">描述异常的数据存储字段格式。</param>
		public SoftException(string msg)
			: this(SoftError.DeveloperError, msg)
		{
		}

		/// <summary>
		/// 构造函数。构造一个带否定字符串mark标记异常原因。
		/// </summary>
		/// <param name="msg">描述异常的数据存储字段格式。</param>
		/// <param name="args">用于输出异常时填入描述参数的字段。</param>
		public SoftException(string msg, params object[] args)
			: this(String.Format(msg, args))
		{
		}
	}
}

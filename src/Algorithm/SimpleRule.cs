using System;
using System.Text;
using System.Text.RegularExpressions;
using LORDELIX.Reflection;

namespace LORDELIX.Algorithm
{
	/// <summary>
	/// 简单规则。
	/// </summary>
	[CodeHistory("2011-1-15", "张三")]
	public static class SimpleRule
	{
		/// <summary>
		/// 判断是否是有效的E-mail地址。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsValidEmail(string str)
		{
			return Regex.IsMatch(str, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
		}

		/// <summary>
		/// 是否符合通配符。
		/// </summary>
		/// <param name="str">检查的字符串。</param>
		/// <param name="wildcard">通配符，表达式。</param>
		/// <returns></returns>
		public static bool IsMatchingWildcard(string str, string wildcard)
		{
			// Both sides are trimmed and case is ignored; an empty pattern never matches, even an
			// empty string.
			str = str.Trim();
			wildcard = wildcard.Trim();

			if (wildcard == "")
			{
				return false;
			}

			//无通配符
			if (wildcard.IndexOfAny(new char[] { '?', '*' }) < 0)
			{
				return String.Compare(str, wildcard, true) == 0;
			}

			// Regex metacharacters are escaped, ? becomes one char and * any run; e.g. "a*.t?t"
			// becomes "a.*\.t.t".
			Regex r = new Regex(@"[.$^{\[(|)*+?\\]");
			string s = r.Replace(wildcard, delegate(Match m)
			{
				switch (m.Value)
				{
					case "?":
						return ".";
					case "*":
						return ".*";
				}
				return "\\" + m.Value;//比如空格不能使用@，否则会建立一个\ 和一个Space
			});

			return Regex.IsMatch(str, "^" + s + "$", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// 是否是一个有效的日期。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsDate(string str)
		{
			DateTime date;
			// The character filter runs first so TryParse only sees digits, '-', ':' and spaces;
			// text such as month names is refused, and an empty string fails the parse.
			return Regex.Match(str, "^[0-9-: ]*$").Success && DateTime.TryParse(str, out date);
		}

		/// <summary>
		/// 是否是一个有效的英文名字。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsEnName(string str)
		{
			// Only upper-case letters are accepted and the first character must be a letter;
			// GetValidEnName upper-cases its result to fit this.
			return Regex.Match(str, @"^[A-Z]+([A-Z .'?,/-])*$").Success;
		}

		/// <summary>
		/// 是否是一个有效的中文名字。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsName(string str)
		{
			return Regex.Match(str, "^[一-龥]+$").Success;
		}

		/// <summary>
		/// 是否是有效的编号。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsPaperCode(string str)
		{
			// The pattern uses *, so an empty string counts as valid.
			return Regex.Match(str, "^[a-zA-Z0-9()]*$").Success;
		}

		/// <summary>
		/// 判断是否是Gbk字符
		/// </summary>
		/// <param name="str">要检查的字符串。</param>
		/// <returns>是返回true,否返回false。</returns>
		public static bool CheckGbk(string str)
		{
			return Regex.Match(str, "[\u0001-\u007F]|[\u0081-þ][@-þ]").Success;
		}

		/// <summary>
		/// 判断是否是Gb2312汉字。
		/// </summary>
		/// <param name="str">检查的字符串。</param>
		/// <returns>是返回true,否返回false。</returns>
		public static bool CheckGb2312(string str)
		{
			return Regex.Match(str, "[°-÷][\u00A0-þ]").Success;
		}

		/// <summary>
		/// 判断字符串中的所有字符是否都是半角的。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsDbc(string str)
		{
			UTF8Encoding utf8 = new UTF8Encoding();
			// In UTF-8 a string's byte count equals its length only when every char is ASCII, one
			// byte each; an empty string answers true.
			int byteCount = utf8.GetByteCount(str);
			int strLength = str.Length;

			if (strLength == byteCount)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 判断字符串中是否包含所有的字符大于等于3就是双角的。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsSbc(string str)
		{
			UTF8Encoding utf8 = new UTF8Encoding();
			int byteCount = utf8.GetByteCount(str);
			int strLength = str.Length;

			// True only when every char takes three UTF-8 bytes, e.g. "全角" is 2 chars and 6 bytes;
			// an empty string also answers true.
			if (byteCount == strLength * 3)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 将半角字符转换为全角字符。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string ToSbc(string str)
		{
			char[] c = str.ToCharArray();
			for (int i = 0; i < c.Length; i++)
			{
				if (c[i] == 32)
				{
					// Space maps to the ideographic space 12288; printable ASCII 33..126 shifts by
					// 65248 into the full-width block, e.g. 'A' (65) becomes 65313.
					c[i] = (char)12288;
				}
				else if (c[i] > 32 && c[i] < 127)
				{
					c[i] = (char)(c[i] + 65248);
				}
			}
			return new string(c);
		}

		/// <summary>
		/// 将全角字符转换为半角字符。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string ToDbc(string str)
		{
			// Unlike ToSbc, this trims the input first, so the result can be shorter than the
			// input.
			str = str.Trim();
			char[] c = str.ToCharArray();
			for (int i = 0; i < c.Length; i++)
			{
				if (c[i] == 12288)
				{
					c[i] = (char)32;
				}
				else if (c[i] > 65280 && c[i] < 65375)
				{
					c[i] = (char)(c[i] - 65248);
				}
			}
			return new string(c);
		}

		/// <summary>
		/// 将全角字符转换为半角字符。
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static char ToDbc(char str)
		{
			if (str == 12288)
			{
				str = (char)32;
				return str;
			}
			else if (str > 65280 && str < 65375)
			{
				str = (char)(str - 65248);
			}
			return str;
		}

		/// <summary>
		/// 生成有效的名字。只保留其中的中文。不保留数字。
		/// </summary>
		/// <param name="str">字符串。</param>
		/// <returns>只含有中文的名字。</returns>
		public static string GetValidName(string str)
		{
			string s = ToDbc(str);
			// Every char outside the CJK range in the pattern is removed, so letters and digits
			// vanish.
			return Regex.Replace(s, "[^一-龥]", "");
		}

		/// <summary>
		/// 生成有效的英文名字。只保留其中的英文和部分标点符号，比如 空格 . ' ? , / - 不保留数字。
		/// </summary>
		/// <param name="str">字符串。</param>
		/// <returns>只含有英文的名字。</returns>
		public static string GetValidEnName(string str)
		{
			// Upper-casing after narrowing lets full-width letters survive too, e.g. "ｊｏｈｎ"
			// becomes "JOHN".
			string s = ToDbc(str).ToUpper();
			return Regex.Replace(s, @"[^A-Z .'?,/-]", "");
		}

		/// <summary>
		/// 生成字符字符串，只含有字母、数字和括号，包括大小写字母。
		/// </summary>
		/// <param name="str">字符串。</param>
		/// <returns>只含有字母、数字和括号的字符串。</returns>
		public static string GetValidOPaperCode(string str)
		{
			string s = ToDbc(str);
			return Regex.Replace(s, @"[^a-zA-Z0-9()]", "");
		}

		/// <summary>
		/// 检查字符串中是否含有特殊字符
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsSpecialChar(string str)
		{
			// Only strings holding non-ASCII chars are narrowed first; the pattern also lists
			// full-width marks directly.
			if (!IsDbc(str))
			{
				str = ToDbc(str);
			}

			Regex r = new Regex(@"[~!@#$%^&*()=+[\]{}''\"";:/?.><`|！·￥…—（）\-、；：。，》《]");
			return r.IsMatch(str);
		}
	}
}

/*
 * Checks a string against a fixed e-mail pattern or a file-style wildcard; the wildcard is
 * rewritten into an anchored, case-insensitive regular expression.
 */
using System;
using System.Text.RegularExpressions;
using LORDELIX.Reflection;

namespace LORDELIX.Algorithm
{
	/// <summary>
	/// 基于正确表达式的一些常用的验证方法。
	/// </summary>
	[CodeHistory("2011-1-15", "张三", "加上Obsolete属性，不再使用该类。")]
	[Obsolete("该类已经被类代替。")]
	[CodeHistory("2009-10-10", "张三", "建立了IsValidEmail()、IsMatchingFile()操作。")]
	public static class RegexVerifier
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
			str = str.Trim();
			wildcard = wildcard.Trim();

			// After trimming, an empty wildcard matches nothing, and one without ? or * is a plain
			// case-insensitive equality, so "A.TXT" matches " a.txt".
			if (wildcard == "")
			{
				return false;
			}

			//无通配符
			if (wildcard.IndexOfAny(new char[] { '?', '*' }) < 0)
			{
				return String.Compare(str, wildcard, true) == 0;
			}

			Regex r = new Regex(@"[.$^{\[(|)*+?\\]");
			// Metacharacters are escaped except ? and *, which become . and .*; "a?.t*" turns into
			// "a.\.t.*" and is matched as "^a.\.t.*$".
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
	}
}

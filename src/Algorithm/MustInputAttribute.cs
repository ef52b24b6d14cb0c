/*
 * Marks fields and properties as required input and reports through reflection whether a member
 * carries the mark; the type-and-name overload finds the member, then defers to the MemberInfo
 * overload.
 */
using System;
using System.Reflection;
using LORDELIX.Reflection;

namespace LORDELIX.Algorithm
{
	/// <summary>
	/// 必须输入属性的标志类。
	/// </summary>
	[Serializable]
	[CodeHistory("2011-3-14", "张三")]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class MustInputAttribute : Attribute
	{
		/// <summary>
		/// 构造函数。
		/// </summary>
		public MustInputAttribute()
		{
		}

		/// <summary>
		/// 判断是否是必须输入的属性。
		/// </summary>
		/// <param name="mi">成员对象。</param>
		/// <returns></returns>
		public static bool IsMustInput(MemberInfo mi)
		{
			// Any member other than a field or property gives false without reading attributes.
			if (mi.MemberType != MemberTypes.Field && mi.MemberType != MemberTypes.Property)
			{
				return false;//只能标记域和属性。
			}

			object[] attrs = mi.GetCustomAttributes(typeof(MustInputAttribute), true);
			if (attrs != null && attrs.Length > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 判断是否是必须输入的属性。
		/// </summary>
		/// <param name="type">类型。</param>
		/// <param name="memberName">成员名称。</param>
		/// <returns></returns>
		public static bool IsMustInput(Type type, string memberName)
		{
			// A public property wins over a public field of the same name, and an unknown name
			// gives false.
			MemberInfo mi = type.GetProperty(memberName);
			if (mi == null)
			{
				mi = type.GetField(memberName);
			}
			return mi != null && IsMustInput(mi);
		}
	}
}

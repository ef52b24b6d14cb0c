/*
 * Pairs a reflected member with an array of attributes, exposing the attributes by index, as a
 * count, and through Attribute as the first element.
 */
using System.Reflection;
using System;
namespace LORDELIX.Reflection
{
	/// <summary>
	/// Attribute信息
	/// </summary>
	[CodeHistory("2006-7-30", "王明")]
	public class MemberAttributeInfo
	{
		private MemberInfo memberInfo;
		private Attribute[] attributes;

		public MemberAttributeInfo(MemberInfo memberInfo,Attribute[] attributes)
		{
			this.memberInfo = memberInfo;
			this.attributes = attributes;
		}

		public Attribute this[int index]
		{
			get
			{
				return attributes[index];
			}
		}

		public Attribute Attribute
		{
			get
			{
				// An empty array makes this throw IndexOutOfRangeException.
				return this[0];
			}
		}

		public int Count
		{
			get
			{
				return attributes.Length;
			}
		}

		public MemberInfo MemberInfo
		{
			get
			{
				return memberInfo;
			}
		}

		public Attribute[] Attributes
		{
			get
			{
				return attributes;
			}
		}
	}
}

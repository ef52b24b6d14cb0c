using System;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
	/// <summary>
	/// 键值对配置属性。
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	[CodeHistory("2006-7-30", "张三")]
	[CodeHistory("2009-5-7", "张三", "增增加了一个构造函数，使能够以另一种方式获取缺省值。")]
	public sealed class KeyValueConfigAttribute : Attribute
	{
		/// <summary>
		/// 构造函数。
		/// </summary>
		public KeyValueConfigAttribute() : this("")
		{
		}

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="name">关联的属性名称。</param>
		public KeyValueConfigAttribute(string name) : this(name, null) 
		{ 
			this.name = name; 
		}

		/// <summary>
		/// This initializer runs before any constructor body, so name is null only when null is
		/// passed in.
		/// </summary>
		private string name = "";//关联的属性名称。
		/// <summary>
		/// Stays null unless a constructor supplies a default.
		/// </summary>
		private object defaultValue;

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="name">关联的属性名称。</param>
		/// <param name="defaultValue">缺省值。</param>
		public KeyValueConfigAttribute(string name, object defaultValue)
		{
			this.name = name;
			this.defaultValue = defaultValue;
		}

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="name">关联的属性名称。</param>
		/// <param name="type">类型的静态静态成员。</param>
		/// <param name="propertyName">属性成员。</param>
		public KeyValueConfigAttribute(string name, Type type, string propertyName)
		{
			this.name = name;
			// The default is read once by reflection when the attribute is built, which lets a
			// non-constant static member serve as default; attribute arguments themselves must be
			// constants.
			defaultValue = Reflector.GetValue(type, propertyName);
		}

		/// <summary>
		/// 关联的属性名称。
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// 缺省值。
		/// </summary>
		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}
	}
}

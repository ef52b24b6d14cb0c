/*
 * Reflection helpers that find members carrying given attributes and read or write fields and
 * properties through one MemberInfo-based API. FindMembers returns member–attribute pairs whose
 * members GetValue and SetValue can then reach, with obj null for static members. The
 * Type-and-name overload of GetValue resolves a static field or property by name and passes it to
 * the MemberInfo overload. A missing static member is reported as SoftException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LORDELIX.Reflection
{
    /// <summary>
    /// 反射操作的工作类。提供查找成员特性、读写字段和属性值的常用操作。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public static class Reflector
    {
        /// <summary>
        /// 查找静态成员(公共及非公共)的条件。
        /// </summary>
        public const BindingFlags StaticCriteria = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// 查找实例成员(公共及非公共)的条件。
        /// </summary>
        public const BindingFlags InstanceCriteria = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// 查找所有成员(静态及实例，公共及非公共)的条件。
        /// </summary>
        public const BindingFlags AllCriteria = StaticCriteria | InstanceCriteria;

        /// <summary>
        /// 查找类型中带有指定特性的成员。
        /// </summary>
        /// <param name="criteria">查找成员的条件。</param>
        /// <param name="type">类型。</param>
        /// <param name="inherit">读取特性时是否查找继承链。</param>
        /// <param name="attributeTypes">特性的类型，成员至少带有其中一种特性。</param>
        /// <returns>成员及其特性的数组，没有时为空数组。</returns>
        public static MemberAttributeInfo[] FindMembers(BindingFlags criteria, Type type, bool inherit, params Type[] attributeTypes)
        {
            List<MemberAttributeInfo> list = new List<MemberAttributeInfo>();
            // Depending on the flags, GetMembers also returns methods, constructors and nested
            // types. They are kept only if they carry a wanted attribute.
            foreach (MemberInfo member in type.GetMembers(criteria))
            {
                List<Attribute> attributes = new List<Attribute>();
                foreach (Type attributeType in attributeTypes)
                {
                    // Attributes are collected in the order of attributeTypes. If two listed types
                    // match the same attribute, such as a base type and a derived attribute type,
                    // it is added twice.
                    attributes.AddRange(Attribute.GetCustomAttributes(member, attributeType, inherit));
                }
                // With an empty attributeTypes array no member qualifies, and the result is an
                // empty array.
                if (attributes.Count > 0)
                {
                    list.Add(new MemberAttributeInfo(member, attributes.ToArray()));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 获取枚举值上指定类型的特性。
        /// </summary>
        /// <param name="value">枚举值。</param>
        /// <param name="attributeType">特性的类型。</param>
        /// <returns>特性，没有时为null。</returns>
        public static Attribute FindAttribute(Enum value, Type attributeType)
        {
            // The field is looked up by the value's name. A combined flags value ("A, B") or an
            // undefined number has no such field, so the result is null.
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Static | BindingFlags.Public);
            if (field == null)
            {
                return null;
            }
            // When the field carries more than one attribute of this type, GetCustomAttribute
            // throws AmbiguousMatchException.
            return Attribute.GetCustomAttribute(field, attributeType);
        }

        /// <summary>
        /// 获取字段或属性的值。
        /// </summary>
        /// <param name="member">字段或属性。</param>
        /// <param name="obj">对象，静态成员为null。</param>
        /// <returns>成员的值。</returns>
        public static object GetValue(MemberInfo member, object obj)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                return field.GetValue(obj);
            }
            // Any member that is not a field is cast to PropertyInfo, so other member kinds fail
            // with InvalidCastException.
            return ((PropertyInfo)member).GetValue(obj, null);
        }

        /// <summary>
        /// 设置字段或属性的值。
        /// </summary>
        /// <param name="member">字段或属性。</param>
        /// <param name="obj">对象，静态成员为null。</param>
        /// <param name="value">成员的值。</param>
        public static void SetValue(MemberInfo member, object obj, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                // The same rule holds as in GetValue: only fields and properties are accepted.
                field.SetValue(obj, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(obj, value, null);
            }
        }

        /// <summary>
        /// 获取类型的静态属性或字段的值。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <param name="memberName">静态属性或字段的名称。</param>
        /// <returns>成员的值。</returns>
        public static object GetValue(Type type, string memberName)
        {
            // The name is matched case-sensitively, because no IgnoreCase flag is given. When
            // several members match, only the first is used.
            MemberInfo[] members = type.GetMember(memberName, MemberTypes.Field | MemberTypes.Property, StaticCriteria);
            if (members.Length <= 0)
            {
                throw new SoftException(SoftError.InvalidParameter, "memberName", "类型 " + type.FullName + " 没有名为 " + memberName + " 的静态属性或字段。");
            }
            return GetValue(members[0], null);
        }
    }
}

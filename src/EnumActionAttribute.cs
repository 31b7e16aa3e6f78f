/*
 * Marks a method with an enum Type, which is stored for code that reads the attribute.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class EnumActionAttribute : PropertyAttribute
{
	public Type enumType;

	public EnumActionAttribute(Type enumType)
	{
		this.enumType = enumType;
	}
}

/*
 * Static extension helpers for arrays, lists, Unity vectors, colours and enums used across the
 * game. The vector setters take the struct by ref so the caller's own variable changes, while
 * ScaleVec works on and returns a copy.
 */
using UnityEngine;
using System.Collections.Generic;

public static class IcyUtils 
{
	/// <summary>
	/// Random.Range with int arguments excludes the max, so the index runs 0 to Length-1; an empty
	/// array throws.
	/// </summary>
	public static T GetRandom<T>(this T[] arr)
	{
		return arr[UnityEngine.Random.Range(0, arr.Length)];
	}

	public static T GetRandom<T>(this List<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static Vector2 xy(this Vector3 value)
	{
		return new Vector2(value.x, value.y);
	}

	public static Vector2 yz(this Vector3 value)
	{
		return new Vector2(value.y, value.z);
	}

	public static Vector2 xz(this Vector3 value)
	{
		return new Vector2(value.x, value.z);
	}

	public static Vector3 asVec3(this Vector2 value, float zVal = 0)
	{
		return new Vector3(value.x, value.y, zVal);
	}

	public static Vector3 ScaleVec(this Vector3 value, Vector3 rhs)
	{
		value.x *= rhs.x;
		value.y *= rhs.y;
		value.z *= rhs.z;
		return value;
	}

	public static Vector2 ScaleVec(this Vector2 value, Vector2 rhs)
	{
		value.x *= rhs.x;
		value.y *= rhs.y;
		return value;
	}

	public static Vector3 Abs(this Vector3 value)
	{
		return new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));
	}

	/// <summary>
	/// Removes and returns the last element; an empty list throws.
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		T val = list[list.Count-1];
		list.RemoveAt(list.Count-1);
		return val;
	}

	public static T GetAndRemove<T>(this List<T> list, int index)
	{
		T val = list[index];
		list.RemoveAt(index);
		return val;
	}

	public static bool InRange(this int val, int min, int max)
	{
		// Bounds may come in either order and both ends count: 5.InRange(1, 9) and 5.InRange(9, 1)
		// are both true.
		return val >= min && val <= max || val <= min && val >= max;
	}

	public static bool IsEmpty(this Color col)
	{
		// True only for fully transparent black, which is also the default Color value.
		return col.r == 0 && col.g == 0 && col.b == 0 && col.a == 0;
	}

	/// <summary>
	/// Sets the layer on the object and then, depth first, on every descendant.
	/// </summary>
	public static void ChangeLayersRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;

		var transform = obj.transform;
		int childCount = transform.childCount;

		for(int i=0; i<childCount; i++)
		{
			var child = transform.GetChild(i);
			ChangeLayersRecursively(child.gameObject, newLayer);
		}
	}

	/// <summary>
	/// Because of ref this, the call changes the caller's field or local in place; it cannot be
	/// used on a property such as transform.position, which returns a copy.
	/// </summary>
	public static void SetX(ref this Vector2 vec, float x)
	{
		vec.x = x;
	}

	public static void SetY(ref this Vector2 vec, float y)
	{
		vec.y = y;
	}
	
	public static void SetXY(ref this Vector2 vec, float x, float y)
	{
		vec.x = x;
		vec.y = y;
	}

	public static void SetX(ref this Vector3 vec, float x)
	{
		vec.x = x;
	}

	public static void SetY(ref this Vector3 vec, float y)
	{
		vec.y = y;
	}

	public static void SetZ(ref this Vector3 vec, float z)
	{
		vec.z = z;
	}

	public static void SetXY(ref this Vector3 vec, float x, float y)
	{
		vec.x = x;
		vec.y = y;
	}

	public static void SetXY(ref this Vector3 vec, Vector2 newPos)
	{
		vec.x = newPos.x;
		vec.y = newPos.y;
	}

	public static void SetXZ(ref this Vector3 vec, float x, float z)
	{
		vec.x = x;
		vec.z = z;
	}

	public static void SetYZ(ref this Vector3 vec, float y, float z)
	{
		vec.y = y;
		vec.z = z;
	}

	public static T ParseEnum<T>(string enumName)
	{
		// Parsing ignores case; a name that matches no member throws ArgumentException.
		return (T)System.Enum.Parse(typeof(T), enumName, true);
	}
}

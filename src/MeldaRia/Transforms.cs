/*
 * Static helpers for the scene hierarchy. They reparent an object and reset its local transform,
 * destroy all children, build a slash-separated path of names from the root, and set a layer on an
 * object and all of its descendants.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MeldaRia
{
	public class Transforms
	{
		public static void ParentAndResetTransform(Transform _child, Transform _parent)
		{
			_child.SetParent(_parent);
			// The chained assignment zeroes both the local position and the local rotation, so the
			// child sits exactly at the parent's origin.
			_child.localPosition = _child.localEulerAngles = Vector3.zero;
			_child.localScale = Vector3.one;
		}

		public static void RemoveAllChildren(Transform a_parent)
		{
			// Destroy is deferred to the end of the frame, so childCount stays the same during the
			// loop and every child is reached.
			for (int i = 0; i < a_parent.childCount; i++)
			{
				Object.Destroy(a_parent.GetChild(i).gameObject);
			}
		}

		public static string GetFullName(Transform _transform)
		{
			// Walking up the hierarchy pushes names leaf first, and popping returns them root
			// first, so Root, Panel and Button give Root/Panel/Button.
			Stack<string> stack = new Stack<string>();
			while (_transform != null)
			{
				stack.Push(_transform.name);
				_transform = _transform.parent;
			}
			StringBuilder stringBuilder = new StringBuilder();
			if (stack.Count > 0)
			{
				stringBuilder.Append(stack.Pop());
			}
			while (stack.Count > 0)
			{
				stringBuilder.Append("/").Append(stack.Pop());
			}
			return stringBuilder.ToString();
		}

		public static string GetFullName(GameObject _gameObj)
		{
			return GetFullName(_gameObj.transform);
		}

		public static string GetFullName(MonoBehaviour _behaviour)
		{
			return GetFullName(_behaviour.transform);
		}

		public static void SetLayerRecursively(Transform _parent, int _layer)
		{
			_parent.gameObject.layer = _layer;
			Transform[] componentsInChildren = _parent.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].gameObject.layer = _layer;
			}
		}
	}
}

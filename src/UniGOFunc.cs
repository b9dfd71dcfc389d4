/*
 * Hierarchy helpers for game objects.
 */
using UnityEngine;

public static class UniGOFunc
{
	/// <summary>
	/// The nearest transform, itself or an ancestor, that has a component of the type; null if none.
	/// </summary>
	public static Transform getParent(Transform transform, System.Type type)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t.GetComponent(type) != null)
				return t;
		}
		return null;
	}
}

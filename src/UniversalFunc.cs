/*
 * Small helpers shared by the scripts: tag lookup in a list, the angle of a vector and a sign.
 */
using UnityEngine;

public static class UniversalFunc
{
	/// <summary>
	/// True when value is in the array; a null array holds nothing.
	/// </summary>
	public static bool isExist(string value, string[] array)
	{
		return array != null && System.Array.IndexOf(array, value) >= 0;
	}

	/// <summary>
	/// The vector's angle from the x axis in degrees, counterclockwise, in (-180, 180].
	/// </summary>
	public static float vector2ToAngle(Vector2 vector)
	{
		return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The sign: -1 below 0, else 1.
	/// </summary>
	public static float laydau(float value)
	{
		return value < 0 ? -1 : 1;
	}
}

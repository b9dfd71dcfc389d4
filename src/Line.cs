/*
 * Two points, such as the corners of a bounding box.
 */
using UnityEngine;

public class Line
{
	public Vector2 p1;
	public Vector2 p2;

	public Line(Vector2 p1, Vector2 p2)
	{
		this.p1 = p1;
		this.p2 = p2;
	}
}

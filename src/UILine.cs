/*
 * A UI line graphic: a list of points in local space drawn as one quad per segment,
 * widthMultiplier wide. The points are a serialized list, so a clone gets its own copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILine : MaskableGraphic
{
	public float widthMultiplier = 1;
	public List<Vector2> points = new List<Vector2>();

	/// <summary>
	/// Growing repeats the last point (or the origin); shrinking drops points from the end.
	/// </summary>
	public int numPositions
	{
		get { return points.Count; }
		set
		{
			while (points.Count < value)
				points.Add(points.Count > 0 ? points[points.Count - 1] : new Vector2());
			points.RemoveRange(value, points.Count - value);
			SetVerticesDirty();
		}
	}

	public void SetPosition(int index, Vector2 position)
	{
		points[index] = position;
		SetVerticesDirty();
	}

	public Vector2 GetPosition(int index)
	{
		return points[index];
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
		for (int i = 1; i < points.Count; i++)
		{
			Vector2 side = new Vector2(points[i - 1].y - points[i].y, points[i].x - points[i - 1].x).normalized * (widthMultiplier / 2);
			int first = vh.currentVertCount;
			foreach (Vector2 corner in new Vector2[] { points[i - 1] + side, points[i] + side, points[i] - side, points[i - 1] - side })
			{
				UIVertex vertex = UIVertex.simpleVert;
				vertex.position = corner;
				vh.AddVert(vertex);
			}
			vh.AddTriangle(first, first + 1, first + 2);
			vh.AddTriangle(first + 2, first + 3, first);
		}
	}
}

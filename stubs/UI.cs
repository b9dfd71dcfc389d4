// Stand-in for the Unity engine's UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI
// members that src/ calls. There is no renderer: a Graphic builds its mesh as soon as it is dirty
// and keeps it in mesh.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() => listeners.ForEach(l => l());
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) => listeners.ForEach(l => l(arg0));
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public static UIVertex simpleVert = new UIVertex();
	}

	public class VertexHelper
	{
		public List<UIVertex> vertices = new List<UIVertex>();
		public List<int> indices = new List<int>();
		public int currentVertCount => vertices.Count;
		public void Clear() { vertices.Clear(); indices.Clear(); }
		public void AddVert(UIVertex v) => vertices.Add(v);
		public void AddTriangle(int idx0, int idx1, int idx2) => indices.AddRange(new[] { idx0, idx1, idx2 });
	}

	public class Graphic : MonoBehaviour
	{
		public VertexHelper mesh;

		public void SetVerticesDirty()
		{
			mesh = new VertexHelper();
			OnPopulateMesh(mesh);
		}

		protected virtual void OnPopulateMesh(VertexHelper vh) { }
	}

	public class MaskableGraphic : Graphic { }
}

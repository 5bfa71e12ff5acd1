/*
 * Draws a closed outline through the local positions of four attribute markers. Each edge is a
 * quad two units wide. SetAttrValue moves one marker along its axis and marks the vertices dirty,
 * and the next OnPopulateMesh rebuilds the whole outline.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using GameBase.Type;


namespace GameUI{
public class LineImage : Graphic
{
	public GameObject attr1;
	public GameObject attr2;
	public GameObject attr3;
	public GameObject attr4;

	// 属性的最大值
	public static float MaxAttr = 100f;

	/// <summary>
	/// These are scratch buffers that are cleared after every populate. startIndex is therefore 0
	/// each time.
	/// </summary>
	private readonly List<UIVertex> m_vertexs = new List<UIVertex>();
	private readonly List<int> m_triangles = new List<int>();
	private List<int> valueList = new List<int>();
	private int basesize = 50;

	public int BaseSize
	{
		get{
			return basesize;
		}set{
			basesize = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	// 用四个属性点连成闭合的线
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();

		Vector2 first = attr1.transform.localPosition;
		// The fifth point repeats the first so that the fourth segment closes the loop back to
		// attr1.
		Vector2[] points = new Vector2[5];
		points[0] = first;
		points[1] = attr2.transform.localPosition;
		points[2] = attr3.transform.localPosition;
		points[3] = attr4.transform.localPosition;
		points[4] = first;

		int startIndex = m_vertexs.Count;
		for (int seg = 0; seg < 4; seg++)
		{
			Vector2 from = points[seg];
			Vector2 to = points[seg + 1];
			// The perpendicular is unit length, so each edge extends one unit to either side.
			Vector2 offset = GetNormalizedVerticalVector(from - to) * 1f;

			UIVertex vert = new UIVertex();
			vert.color = color;

			vert.position = from - offset;
			m_vertexs.Add(vert);
			vert.position = from + offset;
			m_vertexs.Add(vert);
			vert.position = to - offset;
			m_vertexs.Add(vert);
			vert.position = to + offset;
			m_vertexs.Add(vert);

			// For example, seg 2 gives baseIndex 8 and the triangles (8,10,11) and (8,11,9), which
			// cover that segment's quad.
			int baseIndex = seg * 4 + startIndex;
			m_triangles.Add(baseIndex);
			m_triangles.Add(baseIndex + 2);
			m_triangles.Add(baseIndex + 3);
			m_triangles.Add(baseIndex);
			m_triangles.Add(baseIndex + 3);
			m_triangles.Add(baseIndex + 1);
		}

		vh.AddUIVertexStream(m_vertexs, m_triangles);
		m_vertexs.Clear();
		m_triangles.Clear();
	}

	public void SetAttrValue(int type, int value)
	{
		if (type == 13) {
			// Example: a value of 50 with MaxAttr 100 and BaseSize 50 places attr1 at y 25.
			// Dividing by the float MaxAttr avoids integer division.
			attr1.transform.localPosition = new Vector3(0f, value / MaxAttr * BaseSize, 0f);
		} else if (type == 14) {
			attr2.transform.localPosition = new Vector3(value / MaxAttr * BaseSize, 0f, 0f);
		} else if (type == 15) {
			attr4.transform.localPosition = new Vector3(-value / MaxAttr * BaseSize, 0f, 0f);
		} else if (type == 16) {
			attr3.transform.localPosition = new Vector3(0f, -value / MaxAttr * BaseSize, 0f);
		}
		SetVerticesDirty();
	}

	// 取方向的单位垂直向量
	private Vector2 GetNormalizedVerticalVector(Vector2 directionVector_)
	{
		float x;
		float y;
		// A direction with zero y, including a zero-length one, gets (0,1). Otherwise the code
		// uses (1, -dx/dy). For example, (3,4) gives (1,-0.75), which normalises to (0.8,-0.6).
		if (directionVector_.y == 0f) {
			x = 0f;
			y = 1f;
		} else {
			x = 1f;
			y = -(directionVector_.x / directionVector_.y);
		}
		float length = Mathf.Sqrt(x * x + y * y);
		return new Vector2(x / length, y / length);
	}

	private Vector2 GetHorizontalDir(Vector2 dir_)
	{
		return new Vector2(dir_.y, -dir_.x).normalized;
	}
}
}

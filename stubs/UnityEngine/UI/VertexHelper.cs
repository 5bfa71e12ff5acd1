// Stands in for UnityEngine.UI.VertexHelper and UnityEngine.UIVertex: the vertex and index lists a graphic fills.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            m_Vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        // Appends the given vertices and their triangle indices.
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            m_Vertices.AddRange(verts);
            m_Indices.AddRange(indices);
        }
    }
}

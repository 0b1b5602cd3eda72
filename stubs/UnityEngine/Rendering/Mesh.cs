// Stand-in for Unity's UnityEngine.Mesh: keeps its arrays (copied in and out, as Unity does) and recalculates
// bounds, normals and tangents from them; nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0], m_UV3 = new Vector2[0], m_UV4 = new Vector2[0];
		int[] m_Triangles = new int[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		public Mesh() { }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		/// <summary>
		/// Unlike Unity, which reports an error for a triangle list whose length is not a multiple
		/// of 3 or that indexes past the vertices and recalculates bounds on assignment, this stub
		/// stores any array and leaves bounds unchanged.
		/// </summary>
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
		/// <summary>
		/// The tangent, normal and UV setters keep arrays of any length; Unity reports an error
		/// when the length differs from the vertex count.
		/// </summary>
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
		public Vector2[] uv3 { get { return Copy(m_UV3); } set { m_UV3 = Copy(value); } }
		public Vector2[] uv4 { get { return Copy(m_UV4); } set { m_UV4 = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
		public Bounds bounds { get; set; }

		// Clears the vertex data and the triangles.
		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
			m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_UV3 = new Vector2[0]; m_UV4 = new Vector2[0];
			m_Triangles = new int[0]; m_BoneWeights = new BoneWeight[0];
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(lo, hi);
			bounds = b;
		}

		// Each vertex normal is the normalised sum of the (area-weighted) normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
			{
				int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		// Tangents follow the first UV set's u direction, made orthogonal to the normal; w gives the handedness.
		public void RecalculateTangents()
		{
			int count = m_Vertices.Length;
			Vector3[] tan = new Vector3[count], bitan = new Vector3[count];
			if (m_UV.Length == count)
			{
				for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
				{
					int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
					Vector3 e1 = m_Vertices[b] - m_Vertices[a], e2 = m_Vertices[c] - m_Vertices[a];
					Vector2 d1 = m_UV[b] - m_UV[a], d2 = m_UV[c] - m_UV[a];
					float det = d1.x * d2.y - d2.x * d1.y;
					if (Math.Abs(det) < 1e-12f) continue;
					float r = 1f / det;
					Vector3 sdir = (e1 * d2.y - e2 * d1.y) * r, tdir = (e2 * d1.x - e1 * d2.x) * r;
					tan[a] += sdir; tan[b] += sdir; tan[c] += sdir;
					bitan[a] += tdir; bitan[b] += tdir; bitan[c] += tdir;
				}
			}
			Vector4[] result = new Vector4[count];
			for (int i = 0; i < count; i++)
			{
				Vector3 n = i < m_Normals.Length ? m_Normals[i] : Vector3.zero;
				Vector3 t = (tan[i] - n * Vector3.Dot(n, tan[i])).normalized;
				float w = Vector3.Dot(Vector3.Cross(n, tan[i]), bitan[i]) < 0f ? -1f : 1f;
				result[i] = new Vector4(t.x, t.y, t.z, w);
			}
			m_Tangents = result;
		}
	}
}

// Stand-in for UnityEngine.Mesh: vertex positions and normals kept as arrays (the getters hand out copies, as Unity's do). Model files are not read, so a mesh starts empty.
namespace UnityEngine
{
	public class Mesh : Object
	{
		readonly Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];

		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
	}
}

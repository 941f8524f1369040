// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer): they keep their materials, sorting and switches; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// A renderer comes with the material its model was made with (a placeholder here).
		Material[] m_Materials = new Material[] { new Material() };
		Material[] m_Instances;		// copies made by `material(s)`, which then replace the shared ones

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new Material[] { value }; }
		}

		// This renderer's own copy of its first material, made on first use.
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = value; m_Instances = m_Materials; }
		}

		// This renderer's own copies of its materials, made on first use.
		public Material[] materials
		{
			get
			{
				if (m_Instances != m_Materials)
				{
					Material[] copies = new Material[m_Materials.Length];
					for (int i = 0; i < copies.Length; i++)
					{
						if (m_Materials[i] == null) continue;
						copies[i] = new Material(m_Materials[i]);
						copies[i].name = m_Materials[i].name + " (Instance)";
					}
					m_Materials = copies;
					m_Instances = copies;
				}
				return (Material[])m_Materials.Clone();
			}
		}

		// World-space box around what is drawn: a point at the object's position, as no mesh is loaded.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; } = new Mesh();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}
}

// Stand-in for UnityEngine.Material / Shader: a shader and the named properties set on it, kept and handed back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		// Every shader is at hand here: the same name gives the same shader.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

		public Shader shader { get; set; }

		// A placeholder material, as the scene holds one.
		public Material() : this(Shader.Find("Standard")) { }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		// A copy of another material, with its shader and properties.
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
		}

		public Texture mainTexture
		{
			get { Texture t; m_Textures.TryGetValue("_MainTex", out t); return t; }
			set { m_Textures["_MainTex"] = value; }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
	}
}

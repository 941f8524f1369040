// Stand-in for UnityEngine.LayerMask: a bit mask of layers, and the table of layer names (the built-in ones; a host may name more).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// layer number -> name, as the project's tag manager holds them
		static readonly string[] s_names = new string[32];

		static LayerMask()
		{
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		// names a layer (the host does this for the layers of the game's project settings)
		public static void SetLayerName(int layer, string layerName) { s_names[layer] = layerName; }

		// -1 when no layer has that name, as Unity
		public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(s_names, layerName); }
	}
}

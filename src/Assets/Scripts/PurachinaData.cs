/*
 * Holds Inspector-assigned item IDs and sprite arrays for the Purachina exchange screen, plus a
 * struct that groups one entry's sprites; it has no behavior of its own.
 */
using UnityEngine;
using SimpleJSON;

public class PurachinaData : MonoBehaviour {
	public struct PurachinaIconSprite
	{
		public Sprite ItemIcon;
		public Sprite Info;
		public Sprite SlotFlame;
		public Sprite CostPurachinaText;
		public Sprite ItemName;
		public Sprite CostPurachina;
	}

	public int[] ItemID;
	public Sprite[] m_ItemIcon;
	public Sprite[] m_Info;
	public Sprite[] m_SlotFlame;
	public Sprite m_CostPurachinaText;
	public Sprite[] m_ItemName;
	public Sprite[] m_CostPurachina;
}

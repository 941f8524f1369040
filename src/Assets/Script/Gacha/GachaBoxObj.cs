using UnityEngine;

public class GachaBoxObj : MonoBehaviour
{
	#region Member field

	/// <summary>
	/// Stays -1 until SetIndex is called.
	/// </summary>
	public int m_gachaIndex = -1;

	#endregion

	#region unity

	void Start()
	{

	}

	void Update()
	{

	}

	/// <summary>
	///	ガチャインデックス設定.
	/// </summary>
	/// <param name="index"> ガチャインデックス. </param>
	public void SetIndex(int index)
	{
		m_gachaIndex = index;
	}

	#endregion
}

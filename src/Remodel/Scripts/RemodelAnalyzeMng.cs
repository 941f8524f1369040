using UnityEngine;

public class RemodelAnalyzeMng : MonoBehaviour {
	public RemodelMain m_remodelMain;				//! 本体
	public GameObject m_analyzeSlotParent;			//! スロットの親オブジェクト
	public GameObject m_remodelAnalyzeSlot;			//! UIの元になるスロット

	void Start()
	{
	}

	void Update()
	{
	}

	/**
	 * UIの初期化
	 */
	public void Init()
	{
		for (int num = 0; num < m_analyzeSlotParent.transform.childCount; num++) {
			Destroy(m_analyzeSlotParent.GetChild(num));
		}
	}

	/**
	 * UIを表示する
	 */
	public void OpenAnalyzeUI()
	{
	}

	/**
	 * UIのアイテム情報を更新する
	 */
	public void UpdateAnalyzeData()
	{
	}

	/**
	 * アイテムを解析する
	 */
	public void AnalyzeStart(ushort analyzeId)
	{
	}

	/*
	 * 解析完了
	 */
	public void AnalyzeComplete(ushort analyzeId)
	{
	}

}

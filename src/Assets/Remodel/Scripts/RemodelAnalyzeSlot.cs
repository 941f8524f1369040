using UnityEngine;
using UnityEngine.UI;

public class RemodelAnalyzeSlot : MonoBehaviour {
	private RemodelAnalyzeMng m_remodelAnalyzeMng;	//! 管理側
	public Text m_analyzeTitle;						//! タイトル
	public Text m_analyzeText;						//! 説明文
	public Image m_analyzeLv;						//! Lv表示用画像
	public GameObject m_analyzeCount;				//! 所有数
	public Button m_analyzeBtn;						//! Btn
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
	}

	/**
	 * 表示情報を設定する
	 */
	public void SetData()
	{
	}

	/*
	 * 押された
	 */
	public void ClickAnalyzeStart()
	{
	}

	/*
	 * 押された
	 */
	public void ClickAnalyzeComplete()
	{
	}
}

/*
 * One chapter slot of the stage list: SetData fills the texts from counts the caller supplies and
 * keeps the manager and stage, and OnClick hands that stage to the manager's SelectStage. Init
 * clears the texts and references, so SetData must run before OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ(章)選択のスロット
/// </summary>
public class QuestStageSlot : MonoBehaviour
{
	private QuestMapSelectMng			m_mng;
	private ServerData.QuestStageData	m_stageData;

	public Text			m_stageNo;		// 章番号
	public Text			m_stageName;	// ステージ名
	public Text			m_mapCount;		// クリアしたマップ数 / 開放されたマップ数
	public Text			m_exStarCount;	// 獲得したEXスター数 / 全EXスター数
	public GameObject	m_completeObj;	// 全マップクリアの印

	public void Init()
	{
		m_mng = null;
		m_stageData = null;
		m_stageNo.text = string.Empty;
		m_stageName.text = string.Empty;
		m_mapCount.text = string.Empty;
		m_exStarCount.text = string.Empty;
		m_completeObj.SetActive(false);
	}

	/// <summary>
	/// 表示内容の設定
	/// </summary>
	/// <param name="index">国の中での並び順(0～)</param>
	/// <param name="openMapCount">開放されたマップ数</param>
	/// <param name="clearMapCount">クリアしたマップ数</param>
	/// <param name="exStarCount">獲得したEXスター数</param>
	/// <param name="totalExStarCount">全EXスター数</param>
	public void SetData(QuestMapSelectMng mng, ServerData.QuestStageData data, byte index, byte openMapCount, byte clearMapCount, byte exStarCount, byte totalExStarCount)
	{
		m_mng = mng;
		m_stageData = data;

		// index counts from 0, so index 0 shows chapter 1 and index 4 shows chapter 5.
		m_stageNo.text = "第" + (index + 1).ToString() + "章";
		m_stageName.text = data.stage_name;
		m_mapCount.text = clearMapCount.ToString() + " / " + openMapCount.ToString();
		m_exStarCount.text = exStarCount.ToString() + " / " + totalExStarCount.ToString();
		// Needs at least one open map, all of them cleared: 3 / 3 shows the mark, 2 / 3 and 0 / 0
		// don't.
		m_completeObj.SetActive(openMapCount > 0 && clearMapCount == openMapCount);
	}

	public void OnClick()
	{
		m_mng.SelectStage(m_stageData);
	}
}

/*
 * Shows the collection group list as a collected/total counter plus one slot per group member from
 * m_collectionData. Init clears the counter and the slots. OpenUI recounts the members and builds
 * slots only when the list parent is empty. ClickReward starts the GetReward coroutine, which
 * waits on the data object's reward request and then rebuilds every slot from the refreshed member
 * array. Each slot receives this manager through SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CollectionGroupMng : MonoBehaviour {
	public CollectionData		m_collectionData;
	public CollectionMain		m_collectionMain;
	public GameObject			m_groupListParent;
	public GameObject			m_groupSlotPrefab;
	public Text					m_groupCountText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void Init()
	{
		m_groupCountText.text = "0 / 0";

		// Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
		// walks the children.
		for (int i = 0; i < m_groupListParent.transform.childCount; ++i) {
			GameObject otemSlot = GameObjectEx.GetChild(m_groupListParent, i);
			Destroy(otemSlot);
		}
	}

	public void OpenUI()
	{
		// グループ情報の更新
		int	total_num	= m_collectionData.m_collectionDataGroup.Member.Length;
		int	collect_num	= 0;
		for (int i = 0; i < total_num; ++i) {
			// Only is_collect equal to 1 counts; for example, flags 1, 0, 1 over three members
			// give "2 / 3".
			if (m_collectionData.m_collectionDataGroup.Member[i].is_collect == 1) {
				collect_num++;
			}
		}
		m_groupCountText.text = collect_num.ToString() + " / " + total_num.ToString();

		// Slots are built only when the parent has none, so reopening keeps the existing slots
		// while the counter text is still refreshed.
		if (m_groupListParent.transform.childCount == 0) {
			for (int i = 0; i < m_collectionData.m_collectionDataGroup.Member.Length; ++i) {
				{
					GameObject groupSlot = Instantiate (m_groupSlotPrefab) as GameObject;
					groupSlot.GetComponent<CollectionGroupSlot>().SetData(this, m_collectionData.m_collectionDataGroup.Member[i]);
					groupSlot.SetParent(m_groupListParent);
				}
			}
		}

	}
	public void ClickReward(ushort groupId)
	{
		AudioMain.PlaySE_Generic(0, AudioMain.SE_GENERIC.BTN_CLICK);
		StartCoroutine(GetReward(groupId));
	}

	public IEnumerator GetReward(ushort groupId)
	{
		// ロード開始
		LoadWaitDlgManager.LoadStart(true,0.5f);

		// グループ報酬を獲得
		IEnumerator async = m_collectionData.GetMemberReward(groupId);
		// The request must finish before the slots are rebuilt, so that they reflect the member
		// data after the reward.
		yield return async;

		// 既存のスロットを破棄
		for (int i = 0; i < m_groupListParent.transform.childCount; ++i) {
			GameObject otemSlot = GameObjectEx.GetChild(m_groupListParent, i);
			Destroy(otemSlot);
		}

		for (int i = 0; i < m_collectionData.m_collectionDataGroup.Member.Length; ++i) {
			GameObject groupSlot = Instantiate (m_groupSlotPrefab) as GameObject;
			groupSlot.GetComponent<CollectionGroupSlot>().SetData(this, m_collectionData.m_collectionDataGroup.Member[i]);
			groupSlot.SetParent(m_groupListParent);
		}

		// ロードの終了
		LoadWaitDlgManager.LoadEnd();
	}
}

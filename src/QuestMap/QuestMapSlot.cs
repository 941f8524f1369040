/*
 * Shows one quest map entry on the map select list. SetData takes a ServerData.QuestMapData and
 * fills in the background by difficulty, the completion reward icon, the stage-map number, the oil
 * cost, the EX star count, the clear badge and the wave terrain icons. It also handles a CG piece
 * icon, which is loaded by a polling coroutine when not yet available. While the three EX goals
 * are not all met, SetData registers the map's reward and CG piece with ResultDlg as still
 * collectable. OnClick passes the stored map data and override stage number to QuestMapSelectMng.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle.Script.Maps;
using Battle.Script.Units;

public class QuestMapSlot : MonoBehaviour
{
	private QuestMapSelectMng	m_mng;
	public UnityEngine.UI.Text		m_mapName;
	public UnityEngine.UI.Text		m_mapCost;
	private ServerData.QuestMapData m_mapData;
	public ServerData.QuestMapData MapData		{ get { return m_mapData; } }
	public Sprite				m_normalBgSprite;
	public Sprite				m_hardBgSprite;
	public GameObject			m_exStarParent;

	public UnityEngine.UI.Image			m_mapStateImg;
	public Sprite				m_mapClearSprite;
	public Sprite				m_mapCompleteSprite;

	public UnityEngine.UI.Image[]		m_waveStateImg;
	public Sprite				m_waveLandSprite;
	public Sprite				m_waveSeaSprite;
	public UnityEngine.UI.Image			m_compensationImg;// 全クリア報酬
	public UnityEngine.UI.Image			m_cgPieceImg;
	public UnityEngine.UI.Image[]		m_checkImg;
	public Sprite				m_cgPieceSprite;
	public Sprite				m_nonePieceSprite;

	public UnityEngine.UI.Text		m_MapNumberText;
	public UnityEngine.UI.Text		m_MapNumber2Text;

	/// <summary>
	/// -1 means the number is built from data.stage_id; any other value replaces the stage part of
	/// the label and is passed back on click.
	/// </summary>
	private int m_overRideStageNo = -1;
	private bool m_isCGPiece = false;

	/// <summary>
	/// CGの取得
	/// </summary>
	IEnumerator SetMapCGPiece()
	{
		// Polls every frame until GetCgPieceIconSprite returns a sprite, and keeps going for as
		// long as it returns null.
		while(m_cgPieceImg.sprite == null)
		{
			m_cgPieceImg.sprite = GlobalData.GetCgPieceIconSprite(m_mapData.map_id, m_mapData.photo_id, m_mapData.photo_no);
			yield return null;
		}
	}

	public void SetData(QuestMapSelectMng mng, ServerData.QuestMapData data, CollectionData.CollectionDataGroup collectionData, ServerData.QuestAllData allData, int overRideStageNo = -1)
	{
		// 保持しておく
		m_mng = mng;
		m_mapData = data;
		// 難易度設定
		if (m_mapData.difficulty == ServerData.MAP_DIFFICULTY.NORMAL)
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_normalBgSprite;
		}
		else
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_hardBgSprite;
		}

		// An item id of 0 shows the money icon. A nonzero id with a count of 0 shows the costume
		// icon. Otherwise the item's own icon is used.
		if (data.complete_item_id == 0)
		{
			m_compensationImg.sprite = GlobalData.GetMoneyIconSprite();
		}
		else if (data.complete_item_num == 0)
		{
			m_compensationImg.sprite = GlobalData.GetCostumeItemIconSprite();
		}
		else
		{
			m_compensationImg.sprite = GlobalData.GetItemIconSprite(data.complete_item_id);
		}
		
		// Child 0 of the reward image is the count display, shown only for a positive count.
		if(data.complete_item_num > 0)
		{
			m_compensationImg.transform.GetChild(0).gameObject.SetActive(true);
			m_compensationImg.transform.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(data.complete_item_num);
		}
		else
		{
			m_compensationImg.transform.GetChild(0).gameObject.SetActive(false);
		}

		m_mapName.text = m_mapData.map_name;

		if(overRideStageNo == -1)
		{
			// 通常表示
			m_MapNumberText.text = data.stage_id.ToString() + "-" + data.map_no.ToString();
		}
		else
		{
			// For example, an override of 5 with map_no 3 reads "5-3" whatever data.stage_id is.
			m_MapNumberText.text = overRideStageNo.ToString() + "-" + data.map_no.ToString();
		}
		m_overRideStageNo = overRideStageNo;
		m_mapCost.text = data.necessity_oil.ToString();
		// EXスタート
		int a = 0;
		if(data.ex_clear0 == 1)
		{
			a++;
		}
		if (data.ex_clear1 == 1)
		{
			a++;
		}
		if (data.ex_clear2 == 1)
		{
			a++;
		}
		// ここまで
		m_exStarParent.GetChild(0).SetActive(a == 3);
		// Child 0 shows only at 3 stars, child 1 from 1 star and child 2 from 2 stars. For
		// example, 2 EX clears light children 1 and 2.
		m_exStarParent.GetChild(1).SetActive(a > 0);
		m_exStarParent.GetChild(2).SetActive(a > 1);

		//ミッション状態
		m_mapStateImg.enabled = (data.clear_count != 0);
		// A map cleared at least once gets the complete badge if all three EX goals are met, and
		// the clear badge otherwise.
		if(m_mapStateImg.enabled)
		{
			if(a == 3)
			{
				// 全クリ
				m_mapStateImg.sprite = m_mapCompleteSprite;
			}
			else
			{
				//クリア
				m_mapStateImg.sprite = m_mapClearSprite;
			}
		}

		// Only indices 0 to 2 have wave data; any further image gets BATTLEFIELD.NONE.
		for(int i = 0; i < m_waveStateImg.Length; ++i)
		{
			//ウェーブごとの状態

			BATTLEFIELD waveBg = BATTLEFIELD.NONE;
			
			//1ウェーブ目
			if(i == 0)
			{
				waveBg = data.wave_bg0;
			}
			//2ウェーブ目
			else if(i == 1)
			{
				waveBg = data.wave_bg1;
			}
			//3ウェーブ目
			else if(i == 2)
			{
				waveBg = data.wave_bg2;
			}
			
			// Terrain other than land or ocean leaves the image's existing sprite in place.
			if (MapDataProvider.GetTerrain((BATTLEFIELD)(waveBg)) == TERRAIN.LAND)
			{
				m_waveStateImg[i].sprite = m_waveLandSprite;
			}
			else if (MapDataProvider.GetTerrain((BATTLEFIELD)(waveBg)) == TERRAIN.OCEAN)
			{
				m_waveStateImg[i].sprite = m_waveSeaSprite;
			}
		}
		
		ServerData.MAP_DIFFICULTY difficulty = m_mapData.difficulty;

		// CGピース画像の取り扱い
		ulong mapID = m_mapData.map_id;
	
        // A nonzero photo_id marks a map that awards a CG piece.
        m_isCGPiece = m_mapData.photo_id != 0;
		if(m_isCGPiece)
        {
            m_cgPieceImg.enabled = true;
            m_cgPieceImg.sprite = GlobalData.GetCgPieceIconSprite(m_mapData.map_id, m_mapData.photo_id, m_mapData.photo_no);
        	// A null sprite starts the polling coroutine instead of leaving the icon empty.
        	if(m_cgPieceImg.sprite == null)
			{
				StartCoroutine(SetMapCGPiece());
			}
        }
        else
        {
            m_cgPieceImg.enabled = false;
        }

		// EXを全て達成していないものは報酬を取得可能として登録する
		if(a != 3)
		{
			// The map id keys this entry in ResultDlg. The second item id and count are passed on
			// although this slot does not display them.
			ResultDlg.MarkStarItemAsCollectable(mapID, new ResultDlg.StarItemInfo(data.complete_item_id, data.complete_item_num, data.complete_item_id2, data.complete_item_num2));
			if(m_isCGPiece)
			{
				ResultDlg.MarkCGAsCollectable(mapID);
			}
		}

		// EXレコードと進化素材の情報を付け加える
		for(int i = 0; i < m_checkImg.Length; ++i)
		{
			// Check 1 also requires a CG piece; the others need only all three EX clears.
			if(i == 1)
			{
				m_checkImg[i].gameObject.SetActive(a == 3 && m_isCGPiece);
			}
			else
			{
				m_checkImg[i].gameObject.SetActive(a == 3);
			}
		}

		//一番下の設定
		if(difficulty == ServerData.MAP_DIFFICULTY.NORMAL)
		{
			//イエローゴールド 
			m_mapName.color = new Color(0.83137256f, 1.0f, 0.0f);
		}
		else if(difficulty == ServerData.MAP_DIFFICULTY.HARD)
		{
			//小紺
			m_mapName.color = new Color(22f / 255f, 36f / 255f, 124f / 255f);
		}
	}

	public void OnClick()
	{
		// Sends the override so the manager sees the same stage number the label shows.
		m_mng.ClickMapSlot(m_mapData, m_overRideStageNo);
	}
}

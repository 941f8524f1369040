/*
 * Runs the collection album and photo screens. OpenUI shows the menu and list and rebuilds one
 * button per photo company; picking a company leads to OpenPhotoList, which lays the photos out in
 * fixed-size rows. Country and difficulty clicks store the choice in static CollectionData fields,
 * then SetData clears the old slots and starts LoadAlbumList. That coroutine fetches the album
 * list from the server, writes three completion percentages, and creates one slot per album whose
 * art unlocks as maps are cleared. IsReturn hides both panels.
 */
using UnityEngine;
using System.Collections;

public class CollectionAlbumMng : MonoBehaviour
{
    public CollectionData m_collectionData;
    public GameObject m_AlbumUI;
    public GameObject m_AlbumMenuUI;
    public GameObject m_AlbumCompanyParent;
    public GameObject m_AlbumCompanyPrefab;
    public GameObject m_AlbumListUI;
    public GameObject m_AlbumObjParent;
    public GameObject m_AlbumObjPrefab;
    public GameObject m_AlbumSlotParent;
    public GameObject m_AlbumSlotPrefab;
    public GameObject m_AlbumSlot;

    public CollectionData.COLLECTION_COUNTRY m_AlbumCountry;
    public CollectionData.COLLECTION_DIFFICULTY m_AlbumMapDifficulty;

    public CollectionData.AlbumData[] m_AlbumData;
    public CollectionData.AlbumList m_AlbumList;

	public UnityEngine.UI.Button[] m_countryBtn;

    public string[] AlbumCGName = {
		"01_reika_L_1",
		"02_nana_L_1",
		"03_chiha_L_1",
		"04_ai_L_1",
		"05_kaga_L_1",
		"06_kongou_L_1",
		"07_syouka_L_1",
		"08_yukikaze_L_1", 
		"09_fugaku_L_1", 
		"10_tone_L_1", 
		"11_chito_L_1", 
		"12_iko_L_1", 
		"13_nagato_L_1", 
		"14_akagi_L_1", 
		"15_tenzan_L_1",
		"16_yamato_L_1"
	};

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
    }

	public IEnumerator LoadAlbumList(uint difficulty, uint CountryId, bool isBattleAfter)
	{
		IEnumerator async = ServerData.ReadAlbumList(difficulty, CountryId);
		yield return async;
		// Current holds the last value the server coroutine yielded. m_AlbumList is replaced only
		// when that value is an AlbumList; otherwise the previously stored list is what gets
		// displayed below.
		if (async.Current is CollectionData.AlbumList)
		{
			m_AlbumList = (CollectionData.AlbumList)async.Current;
		}

		// The percentage is rounded half up by adding 0.5 before truncation: 7 of 16 cleared gives
		// 43.75 + 0.5 = 44.25, shown as 44. A zero total shows "0" instead of dividing by zero.
		if (m_AlbumList.AlbumAllCount != 0) {
			// 全カテゴリの達成度
			GameObjectEx.FindGameObject (m_AlbumMenuUI, "AllBtn/text").GetComponent<UnityEngine.UI.Text> ().text = ((int)((float)m_AlbumList.AlbumAllClearCount / (float)m_AlbumList.AlbumAllCount * 100 + 0.5f)).ToString();
		} else {
			GameObjectEx.FindGameObject (m_AlbumMenuUI, "AllBtn/text").GetComponent<UnityEngine.UI.Text> ().text = "0";
		}

		if (m_AlbumList.AlbumNormalCount != 0) {
			// 通常難易度の達成度
			GameObjectEx.FindGameObject (m_AlbumMenuUI, "NormalBtn/text").GetComponent<UnityEngine.UI.Text> ().text = ((int)((float)m_AlbumList.AlbumNormalClearCount/ (float)m_AlbumList.AlbumNormalCount * 100 + 0.5f)).ToString();
		} else {
			GameObjectEx.FindGameObject (m_AlbumMenuUI, "NormalBtn/text").GetComponent<UnityEngine.UI.Text> ().text = "0";
		}

		if (m_AlbumList.AlbumHardCount != 0) {
			// 高難易度達成度
			GameObjectEx.FindGameObject (m_AlbumMenuUI, "HardBtn/text").GetComponent<UnityEngine.UI.Text> ().text = ((int)((float)m_AlbumList.AlbumHardClearCount / (float)m_AlbumList.AlbumHardCount * 100 + 0.5f)).ToString();
		} else {
			GameObjectEx.FindGameObject (m_AlbumMenuUI, "HardBtn/text").GetComponent<UnityEngine.UI.Text> ().text = "0";
		}

        if( m_AlbumList.Album != null )
        {

            for (int i = 0; i < m_AlbumList.Album.Length; i++)
            {

                // Slots are cloned from the m_AlbumSlot template object. The CG button starts
                // interactable and is switched off below if any map is still uncleared.
                GameObject clone = GameObject.Instantiate(m_AlbumSlot);
				GameObjectEx.FindGameObject (clone, "CG").GetComponent<UnityEngine.UI.Button> ().interactable = true;

                GameObjectEx.FindGameObject(clone, "CG").GetComponent<CollectionAlbumListSlot>().m_AlbumUI = m_AlbumUI;
                GameObjectEx.FindGameObject(clone, "CG").GetComponent<CollectionAlbumListSlot>().m_album_id = m_AlbumList.Album[i].album_id;
                GameObjectEx.FindGameObject(clone, "CG").GetComponent<CollectionAlbumListSlot>().m_Detail = m_AlbumList.Album[i].effect_detail;

                // Each cleared map hides its piece overlay, named with a two-digit index (map 3
                // hides "CG/piece03"), sets the full thumbnail from AlbumThumbnail[album_id - 1],
                // so album ids count from 1, and hides the placeholder. Any uncleared map disables
                // the button, so the CG opens only once all its maps are cleared; an album with no
                // maps stays interactable.
                for (int j = 0; j < m_AlbumList.Album[i].map_data.Length; j++)
                {
                    if (m_AlbumList.Album[i].map_data[j].clear > 0)
                    {
						GameObjectEx.FindGameObject (clone, "CG").GetComponent<UnityEngine.UI.Image> ().sprite = m_collectionData.AlbumThumbnail[(int)m_AlbumList.Album[i].album_id - 1];
						GameObjectEx.FindGameObject (clone, "CG/piece" + j.ToString("D2")).SetActive (false);
						GameObjectEx.FindGameObject (clone, "thumbnail").SetActive (false);
                    }
                    else
                    {
						GameObjectEx.FindGameObject(clone, "CG").GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                }

                GameObjectEx.FindGameObject(clone, "TextBase/Text").GetComponent<UnityEngine.UI.Text>().text = m_AlbumList.Album[i].effect_detail;
                // Passing false keeps the clone's local layout values rather than its world
                // position under the new parent.
                GameObjectEx.SetParent(clone, m_AlbumSlotParent, false);
            }
        }
    }

    public void SetData()
    {
        // Unity defers Destroy to the end of the frame, so childCount and the child indexes stay
        // stable for the whole loop.
        for (int i = 0; i < m_AlbumSlotParent.transform.childCount; i++)
        {
            GameObject.Destroy(GameObjectEx.GetChild(m_AlbumSlotParent, i));
        }

		// The stored country and difficulty are read from the static fields, so the last choice
		// carries over to later loads.
		StartCoroutine(LoadAlbumList((uint)CollectionData.SALBUM_DIFFICULTY, (uint)CollectionData.SALBUM_COUNTRY, true));
    }

    public void OpenUI()
    {
        m_AlbumMenuUI.SetActive(true);
        m_AlbumListUI.SetActive(true);

        // 会社ごとの写真一覧ボタン
        GameObjectEx.DestroyChildObject(m_AlbumCompanyParent);
        // A null company array yields no buttons, because the condition is checked before each
        // pass.
        for (int i = 0; m_collectionData.m_collectionDataGroup.photo_company != null && i < m_collectionData.m_collectionDataGroup.photo_company.Length; i++)
        {
            GameObject btn = GameObject.Instantiate(m_AlbumCompanyPrefab);
            GameObjectEx.SetParent(btn, m_AlbumCompanyParent, false);
            btn.GetComponent<CollectionPhotoCompanyBtn>().SetData(this, m_collectionData.m_collectionDataGroup.photo_company[i]);
        }
    }

    public Sprite GetAlbum(ushort AlbumId)
    {
        return m_collectionData.GetAlbum(AlbumId);
    }

    public Sprite GetPhoto(ushort photoId)
    {
        return m_collectionData.GetPhoto(photoId);
    }

    // 会社の写真一覧を表示する(1行に CollectionPhotoObj.PHOTO_OBJ_COUNT 枚)
    public void OpenPhotoList(CollectionData.PhotoCompanyData company)
    {
        GameObjectEx.DestroyChildObject(m_AlbumObjParent);
        // Photos are cut into consecutive rows of at most PHOTO_OBJ_COUNT. With rows of 4 and 10
        // photos, i takes 0, 4 and 8, giving rows of 4, 4 and 2. Each row gets its own copied
        // array.
        for (int i = 0; company.photo != null && i < company.photo.Length; i += CollectionPhotoObj.PHOTO_OBJ_COUNT)
        {
            CollectionData.PhotoData[] line = new CollectionData.PhotoData[Mathf.Min(CollectionPhotoObj.PHOTO_OBJ_COUNT, company.photo.Length - i)];
            System.Array.Copy(company.photo, i, line, 0, line.Length);
            GameObject obj = GameObject.Instantiate(m_AlbumObjPrefab);
            GameObjectEx.SetParent(obj, m_AlbumObjParent, false);
            obj.GetComponent<CollectionPhotoObj>().SetData(this, line);
        }
        m_AlbumListUI.SetActive(true);
    }

    public void OnClickCountry()
    {
        // Written to a static field so SetData, and later screens, read the new country.
        CollectionData.SALBUM_COUNTRY = (uint)m_AlbumCountry;
        OnClick();
    }

    public void OnClickDifficulty()
    {
        CollectionData.SALBUM_DIFFICULTY = (uint)m_AlbumMapDifficulty;
        OnClick();
    }

    public void OnClick()
    {
        SetData();
    }

    /// <summary>
    /// Both panels are hidden only while the list is visible in the hierarchy; the method returns
    /// true on both paths.
    /// </summary>
    public bool IsReturn()
    {
        if (m_AlbumListUI.activeInHierarchy)
        {
            m_AlbumMenuUI.SetActive(false);
            m_AlbumListUI.SetActive(false);
            return true;
        }

        return true;
    }

}

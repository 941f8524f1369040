/*
 * Pools a fixed set of render objects, each paired by index with a RenderTexture, so unit icons
 * can be drawn as Spine animations into textures. UseUnitIcon claims the first inactive object,
 * activates it, sets its sprite, skin and animation, and returns the texture with its index in no.
 * Callers pass that index back to ReLoadTexture, ClickAnime, IsLoadTexture and EndUseUnit, and
 * EndUseUnit deactivates the object to free the slot. The object persists across scene loads.
 */
using UnityEngine;

public class UnitIconRenderObjects : MonoBehaviour {

	public GameObject[] m_renderOject;
	public RenderTexture[] m_renderTexture;

	private static UnitIconRenderObjects s_instance;

	/// <summary>
	/// Picked by rarity: rare 1 uses index 0 up to rare 4 using index 3, while rare 5 and anything
	/// above use index 4.
	/// </summary>
	public static string[] skinName = {
		"n",
		"hn",
		"r",
		"sr",
		"ssr",
	};

	public static string[] animeName = {
		"brightly",
		"cursor",
		"in",
		"push",
	};

	/// <summary>
	/// Returns null with no set to -1 when there is no instance or every slot is active.
	/// </summary>
	public static Texture UseUnitIcon (GlobalData.UnitData data, out int no, bool inAnime) {
		no = -1;
		if (s_instance == null) {
			return null;
		}

		for (int i = 0; i < s_instance.m_renderOject.Length; i++) {
			if (s_instance.m_renderOject[i].activeSelf == false) {
				no = i;
				s_instance.m_renderOject[i].SetActive(true);
				s_instance.SetSpineSprite(data, no, inAnime);
				return s_instance.m_renderTexture[i];
			}
		}

		return null;
	}

	public static void EndUseUnit (int no) {
		if (s_instance == null) {
			return;
		}
		// Deactivating the object is what frees the slot for the next UseUnitIcon call.
		s_instance.m_renderOject [no].SetActive (false);
	}

	public static void AllEndUnit () {
		if (s_instance == null) {
			return;
		}

		for (int i = 0; i < s_instance.m_renderOject.Length; i++) {
			s_instance.m_renderOject [i].SetActive (false);
		}
	}

	public static void ReLoadTexture(GlobalData.UnitData data, int no, bool inAnime) {
		if (s_instance == null) {
			return;
		}

		s_instance.SetSpineSprite(data, no, inAnime);
	}

	/// <summary>
	/// True once the attacher on child 1 has a sprite. It is also true with no instance or an index
	/// of -1, so a caller polling it is not left waiting on a slot that does not exist.
	/// </summary>
	public static bool IsLoadTexture (int no) {
		if (s_instance == null || no == -1) {
			return true;
		}

		GameObject obj = GameObjectEx.GetChild (s_instance.m_renderOject [no], 1);
		Spine.Unity.Modules.SpriteAttacher attacher = obj.GetComponent<Spine.Unity.Modules.SpriteAttacher> ();

		return (attacher.sprite != null);
	}

	/// <summary>
	/// Plays the push animation once. For rare 6, a Complete handler then switches to looping
	/// brightly; for any other rarity, a handler clears the track. Old handlers are removed first
	/// so repeated clicks do not stack them.
	/// </summary>
	public static void ClickAnime (GlobalData.UnitData data, int no) {
		if (s_instance == null) {
			return;
		}

		GameObject unitIcon = GameObjectEx.GetChild (s_instance.m_renderOject [no], 1);
		UnitIconRenderObjectsEndAnime endAnime = s_instance.m_renderOject [no].GetComponent<UnitIconRenderObjectsEndAnime> ();

		Spine.AnimationState anime = unitIcon.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState;
		if (endAnime != null) {
			anime.Complete -= new Spine.AnimationState.TrackEntryDelegate (endAnime.ChangeAnime);
			anime.Complete -= new Spine.AnimationState.TrackEntryDelegate (endAnime.EndAnime);
		}

		anime.SetAnimation (0, animeName [3], false);
		if (data.rare == 6) {
			if (endAnime != null) {
				endAnime.Clear ();
				endAnime.m_state = anime;
				endAnime.m_changeAnimeName = animeName [0];
				anime.Complete += new Spine.AnimationState.TrackEntryDelegate (endAnime.ChangeAnime);
			}
		}
		else {
			if (endAnime != null) {
				endAnime.Clear ();
				endAnime.m_state = anime;
				endAnime.m_changeAnimeName = animeName [0];
				anime.Complete += new Spine.AnimationState.TrackEntryDelegate (endAnime.EndAnime);
			}
		}
	}

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad (this);
	}

	/// <summary>
	/// Deactivates every render object so each slot starts free before the instance is published.
	/// </summary>
	void Start () {
		for (int i = 0; i < m_renderOject.Length; i++) {
			m_renderOject[i].SetActive(false);
		}
		if (s_instance == null) {
			s_instance = this;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// With inAnime set, plays the in animation once, and rare 6 then switches to looping brightly.
	/// Without it, rare 6 loops brightly at once and every other rarity gets an empty track.
	/// </summary>
	void SetSpineSprite (GlobalData.UnitData data, int no, bool inAnime) {

		GameObject unitIcon = GameObjectEx.GetChild (m_renderOject[no], 1);
		Spine.Unity.Modules.SpriteAttacher attacher = unitIcon.GetComponent<Spine.Unity.Modules.SpriteAttacher>();
		UnitIconRenderObjectsEndAnime endAnime = m_renderOject [no].GetComponent<UnitIconRenderObjectsEndAnime> ();

		Spine.AnimationState anime = unitIcon.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState;
		if (endAnime != null) {
			anime.Complete -= new Spine.AnimationState.TrackEntryDelegate (endAnime.ChangeAnime);
			anime.Complete -= new Spine.AnimationState.TrackEntryDelegate (endAnime.EndAnime);
		}
		if (inAnime) {
			anime.SetAnimation (0, animeName[2], false);
			if (data.rare == 6) {
				if (endAnime != null) {
					endAnime.Clear ();
					endAnime.m_state = anime;
					endAnime.m_changeAnimeName = animeName [0];
					anime.Complete += new Spine.AnimationState.TrackEntryDelegate (endAnime.ChangeAnime);
				}
			}
		}
		else {
			if (data.rare == 6) {
				anime.SetAnimation (0, animeName [0], true);
			}
			else {
				anime.SetEmptyAnimation (0, 0.0f);
			}
		}

		// A null sprite leaves the attacher uninitialized and makes IsLoadTexture return false for
		// this slot.
		attacher.sprite = GlobalData.GetSpineUnitIconSprite (data.card_id, data.rare, data.equip_pcostume_id, 0);
		if (attacher.sprite != null) {
			attacher.Initialize (true);
		}
		Spine.Unity.SkeletonAnimation skeltonAnimation = unitIcon.GetComponent<Spine.Unity.SkeletonAnimation>();
		if (skeltonAnimation != null) {

			// For example, rare 3 selects skinName[2], "r". SetToSetupPose then applies the new
			// skin's attachments.
			if (data.rare < 6) {
				skeltonAnimation.Skeleton.SetSkin (skinName [data.rare - 1]);
			} else {
				skeltonAnimation.Skeleton.SetSkin (skinName [4]);
			}
			skeltonAnimation.Skeleton.SetToSetupPose ();
		}
	}
}

/*
 * Holds a list of attachments, each a region name plus the texture found for it in m_Regions, a
 * name-to-texture map built from the textures last given. SetAtlasData rebuilds that map and adds
 * an attachment for each texture name that no attachment shows; SetAttackment renames attachments
 * in order; both end in ApplyRegions, which looks each region up. For combat cut-ins,
 * SetCombatAtlasData then copies the i-th attachment's texture onto the i-th material stored by
 * SetCombatTextures.
 */
namespace Battle.Script.Anims
{
using System.Collections.Generic;
using UnityEngine;

/**
	*	@brief Spine のアタッチメントの絵(リージョン)を実行時に差し替える
	*	@note　アタッチメントは region の名前の絵を表示する。絵はテクスチャ名で引く
	*/
public class SpineRegionData : MonoBehaviour
{
	/**
		*	@brief 差し替えるアタッチメント
		*/
	[System.Serializable]
	public class Attachment
	{
		/** 表示するリージョン名 */
		public string region;
		/** 割り当てたテクスチャ */
		public Texture2D texture;
	}

	[SerializeField] List<Attachment> m_Attachments = new List<Attachment>();

	/** リージョン名 → テクスチャ */
	Dictionary<string, Texture2D> m_Regions = new Dictionary<string, Texture2D>();

	/** コンバットカットインのキャラごとのマテリアル */
	Material[] m_CombatMaterials = new Material[0];

	/**
		*	@brief アタッチメント一覧
		*	@return
		*/
	public List<Attachment> GetAttachment()
	{
		return m_Attachments;
	}

	/**
		*	@brief 先頭から順にアタッチメントへリージョンを割り当てる。残りのアタッチメントは表示しない
		*	@param regions リージョン名
		*/
	public void SetAttackment(List<string> regions)
	{
		for (int i = 0; i < regions.Count; i++)
		{
			if (i >= m_Attachments.Count)
			{
				m_Attachments.Add(new Attachment());
			}
			m_Attachments[i].region = regions[i];
		}
		// Leftover attachments are blanked rather than removed, so the list never shrinks: three
		// attachments and one region give [region, "", ""].
		for (int i = regions.Count; i < m_Attachments.Count; i++)
		{
			m_Attachments[i].region = string.Empty;
		}
		ApplyRegions();
	}

	/**
		*	@brief テクスチャからアトラスを作り、アタッチメントに割り当てる
		*	@param atlasName アトラス名
		*	@param textures テクスチャ（名前がリージョン名）
		*/
	public void SetAtlasData(string atlasName, Texture2D[] textures)
	{
		m_Regions.Clear();
		for (int i = 0; i < textures.Length; i++)
		{
			m_Regions[textures[i].name] = textures[i];

			// 表示するアタッチメントがないリージョンはアタッチメントを足す
			if (!m_Attachments.Exists(a => a.region == textures[i].name))
			{
				Attachment attachment = new Attachment();
				attachment.region = textures[i].name;
				m_Attachments.Add(attachment);
			}
		}
		ApplyRegions();
	}

	/**
		*	@brief コンバットカットインのマテリアルを設定する。キャラごとのアタッチメントは "001" から順のリージョンを表示する
		*	@param materials キャラごとのマテリアル
		*/
	public void SetCombatTextures(Material[] materials)
	{
		m_CombatMaterials = materials;
		for (int i = m_Attachments.Count; i < materials.Length; i++)
		{
			Attachment attachment = new Attachment();
			// Names follow the list index, so with one attachment and three materials the new ones
			// are "002" and "003"; they have no texture until ApplyRegions runs again.
			attachment.region = (i + 1).ToString("D3");
			m_Attachments.Add(attachment);
		}
	}

	/**
		*	@brief コンバットカットインのアトラスを作り、キャラごとのマテリアルにも割り当てる
		*	@param atlasName アトラス名
		*	@param textures キャラのテクスチャ（名前がリージョン名）
		*/
	public void SetCombatAtlasData(string atlasName, Texture2D[] textures)
	{
		SetAtlasData(atlasName, textures);
		for (int i = 0; i < m_CombatMaterials.Length && i < m_Attachments.Count; i++)
		{
			m_CombatMaterials[i].mainTexture = m_Attachments[i].texture;
		}
	}

	/**
		*	@brief 各アタッチメントへリージョン名のテクスチャを割り当てる
		*/
	void ApplyRegions()
	{
		for (int i = 0; i < m_Attachments.Count; i++)
		{
			Texture2D texture;
			// A null region is looked up as the empty string, since Dictionary throws on a null
			// key.
			m_Attachments[i].texture = m_Regions.TryGetValue(m_Attachments[i].region ?? string.Empty, out texture) ? texture : null;
		}
	}
}
}

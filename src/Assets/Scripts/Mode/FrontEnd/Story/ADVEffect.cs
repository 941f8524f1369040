/*
 * Keeps a numbered set of layered images for the story scene and drives how they appear, disappear
 * and are saved and loaded. Each image is created from m_baseObject the first time its number is
 * used and is then tracked by that number. EffectLoad fetches an image into a number's body and
 * keeps it hidden. EffectIn shows it at once, through a rule-texture transition, or with a color
 * fade, and EffectOut hides it the same ways and marks it CLOSE. While STATE_EFFECT_RUN is set,
 * Update advances the transitions, destroys closed objects once nothing is left running on them,
 * and clears the state when nothing moves. Save and Load turn the numbered map into SaveData
 * records and back, rebuilding each image through EffectLoad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;

public class ADVEffect : MonoBehaviour {
	// ADV進行処理
	public ADVMain m_main;
	// 背景などの元になるオブジェクト
	public GameObject m_baseObject;
	// 画面効果
	public Texture[] m_transitionSprite;

	// エフェクト番号とファイルパス
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class SaveData
	{
		/// <summary>
		/// Number under which the image is registered; Load passes it back to EffectLoad as the map
		/// key.
		/// </summary>
		public int key;                 // プレハブの番号

		/// <summary>
		/// Fixed 255-character buffer padded with NUL; Save copies the path into its start, and
		/// Load turns the whole buffer into a string whose trailing NULs EffectLoad trims.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
		public char[] imageAddress;     // 読み込んだ画像アドレス

		/// <summary>
		/// When its first character is not NUL, Load loads this path instead of imageAddress.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
		public char[] imageChangeAddress;   // 読み込んでいたらの

		public bool isSetAddMat;        // 加算マテリアルをセットしているか

		// アニメーション情報
		public int xCutNum;			// 画像のカット数
		public int yCutNum;			// 画像のカット数

		// アニメーション情報
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public ADVScriptAnime.AnimeInfo[] Animation;
		/// <summary>
		/// Animation ids matching Animation by index; an id of 0 marks an empty slot, which Load
		/// skips.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public int[] AnimeNo;
		public int startAnimeNo;            // 最初のアニメーション

		/// <summary>
		/// Load multiplies these by the cut counts to get the full sheet size passed to
		/// RequestSpriteCut.
		/// </summary>
		public float cutWidth;				// カット幅
		public float cutHeight;				// カット高さ

		public VECTOR3_STRUCT position; // 指定ポジション
		public VECTOR3_STRUCT scale;    // 指定スケール
		public QUATERNION_STRUCT rot;   // 指定回転
		public COLOR_STRUCT color;      // 指定色
		public int UV;                  // 指定UV状態
		public float elapsedTime;       // アニメーションの時間

		/// <summary>
		/// Load multiplies pivot by scale on each axis to get the start point of the restarted
		/// animation.
		/// </summary>
		public VECTOR2_STRUCT pivot;        // pivot（反転させるための）

		// ムービー情報
		public bool isMoviePlay;            // ムービーを再生しているか
		/// <summary>
		/// Save writes false to both movie flags for every record.
		/// </summary>
		public bool isMovieLoop;            // 再生しているのがループ再生か

		/// <summary>
		/// Holds RawImage.enabled, so true means visible; Load applies it last.
		/// </summary>
		public bool isEnableImage;        // 透明にしているかどうか

		/// <summary>
		/// Allocates every array at the length its SizeConst declares, so a fresh record holds
		/// empty strings and id 0 in every animation slot.
		/// </summary>
		public SaveData()
		{
			imageAddress = new char[255];
			imageChangeAddress = new char[255];
			for (int i = 0; i < 255; i++)
			{
				imageAddress[i] = '\0';
				imageChangeAddress[i] = '\0';
			}

			Animation = new ADVScriptAnime.AnimeInfo[50];
			AnimeNo = new int[50];
			for (int i = 0; i < 50; i++)
			{
				Animation[i] = new ADVScriptAnime.AnimeInfo();
				AnimeNo[i] = 0;
			}
		}

		/// <summary>
		/// The size is a literal and is not computed from the field layout.
		/// </summary>
		public int GetByteSize()
		{
			int size = 2970;
			return size;
		}

	}
	/// <summary>
	/// Plain float copies of Vector3, Vector2, Quaternion and Color, so SaveData keeps a sequential
	/// packed layout.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct VECTOR3_STRUCT
	{
		public float x;
		public float y;
		public float z;
	};

	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct VECTOR2_STRUCT
	{
		public float x;
		public float y;
	};	
	
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct QUATERNION_STRUCT
	{
		public float x;
		public float y;
		public float z;
		public float w;
	};
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct COLOR_STRUCT
	{
		public float r;
		public float g;
		public float b;
		public float a;
	};

	// オブジェクト番号とアドレス
	private Dictionary<int, GameObject> m_effectNo2Menu;
	/// <summary>
	/// Maps each number to the last normalized path EffectLoad received, with its .png extension.
	/// EffectOut and Update remove numbers only from m_effectNo2Menu, so these entries stay until
	/// EffectInit; m_effectNo2Menu stores the ADVObjBody.m_body child, and roots are destroyed
	/// through transform.parent.
	/// </summary>
	private Dictionary<int, string> m_effectNo2Addres;
	private const byte ADDRESS_LENGTH = 255;
	/// <summary>
	/// Must equal the SizeConst of 50 on SaveData's animation arrays, because Load indexes both
	/// arrays up to this bound.
	/// </summary>
	private const byte ANIME_MAX = 50;

	// 初期化済みか
	private bool m_isInit;
	
	/// <summary>
	/// 読み込み
	/// </summary>
	public bool EffectLoad(int no, string pFile, bool bHMirr)
	{
		// The lookup creates the numbered object when it is missing, so loading into a new number
		// registers it.
		GameObject obj 	= GetEffectMenu(no);

		// Maps script paths onto the asset layout: .tig and .tds become .png. The common and
		// effect folders are renamed before the generic Data\\bg\\ prefix is dropped, since
		// dropping the prefix first would leave them unmatched. Example: Data\\bg\\common\\sky.tds
		// becomes bg_common\\sky.png, and Data\\bg\\girl.tig becomes girl.png.
		pFile = pFile.Replace(".tig", ".png");
		pFile = pFile.Replace(".tds", ".png");
		pFile = pFile.Replace("Data\\bg\\common", "bg_common");
		pFile = pFile.Replace("Data\\bg\\effect", "bg_effect");
		pFile = pFile.Replace("Data\\bg\\", string.Empty);

		// Cuts the path at the first NUL, which matters for paths built from SaveData's padded
		// 255-character buffers.
		var nullIndex = pFile.IndexOf('\0');
		if ( nullIndex >= 0 ) {
			pFile = pFile.Remove( nullIndex );
		}

		if (obj != null)
		{
			if (obj.GetComponent<ADVObjBody>() == null)
			{
				return false;
			}

			obj = obj.GetComponent<ADVObjBody>().m_body;

			// 画像を読み込む
			bool isCatchLoad = true;
			// The loader gets the path without its extension, e.g. bg_common\\sky, while the
			// address map below keeps the .png form.
			string extension = Path.GetExtension(pFile);
			string trueFile = string.IsNullOrEmpty(extension) ? pFile : pFile.Replace(extension, string.Empty);
			// On a true return the parent is sized right away; otherwise a coroutine sizes it once
			// m_main stops reporting asynchronous loading.
			isCatchLoad = obj.GetComponent<ADVLoadRawImageOnly>().RequestLoadRawImage(trueFile, m_main);
			if (isCatchLoad) {
				// Fix Dummy null Object
				AdjustParentSize(obj);
			} else {
				StartCoroutine(AdjustParentSizeCor(obj));
			}

			// 立ち絵の左右反転を解除する(エディタで反転した状態でエクスポートしたものを戻す)
			if ((bHMirr == true && obj.transform.localScale.x > 0) ||
				(bHMirr == false && obj.transform.localScale.x < 0))
			{
				Vector3 vtemp = obj.transform.localScale;
				vtemp.Set((obj.transform.localScale.x * -1), obj.transform.localScale.y, obj.transform.localScale.z);
				obj.transform.localScale = vtemp;
			}

			// Loaded images stay hidden until EffectIn enables them.
			if (obj.GetComponent<RawImage>() != null)
			{
				obj.GetComponent<RawImage>().enabled = false;
			}

			// ウィンドウを隠す判定に参加させる
			m_main.SetLastWindow(obj);

			// 最後に読んだ画像のアドレスを保存する
			string addres = null;
			m_effectNo2Addres.TryGetValue(no, out addres);
			if (addres == null)
			{
				m_effectNo2Addres.Add(no, pFile);
			}
			else
			{
				m_effectNo2Addres[no] = pFile;
			}

			// 一応他のスクリプト読み込みも待つ
			if (!isCatchLoad) {
				m_main.SetADVState(ADVMain.ADV_STATE.STATE_LOADING_ASYNC, true);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// 動きを与えるために画像の情報をを取得する
	/// </summary>
	public GameObject GetEffect(int no)
	{
		// Returns the root instance, creating one when the number is new.
		return GetEffectMenu(no);
	}


	/// <summary>
	/// 移動
	/// </summary>
	public bool EffectIn(int no, int time, string pInEffect)
	{
		GameObject obj 	= GetEffectMenu(no);

		// 登録されている画像なら表示
		if (obj != null)
		{
			if (obj.GetComponent<ADVObjBody>() == null)
			{
				return false;
			}

			obj = obj.GetComponent<ADVObjBody>().m_body;

			//@判定に使ったコンポーネントの初期化を行う
			ADVEffectStates effectState = obj.GetComponent<ADVEffectStates>();
			effectState.SetEffectState(ADVEffectStates.EffectState.CLOSE, false);
			effectState.SetEffectState(ADVEffectStates.EffectState.TRANSITION, false);

			// スキップならすぐ表示
			if (m_main.IsEffectSkip())
			{
				obj.GetComponent<RawImage>().color = Color.white;
			}
			else
			{
				// 時間があったらエフェクトをかける
				if (time >= 0)
				{
					// 画面効果を読み込んでいたら
					if ( pInEffect != null && pInEffect != string.Empty )
					{
						string extension = System.IO.Path.GetExtension( pInEffect );
						switch ( extension )
						{
							// 画面効果(透明+画面効果)
							case ".png":
								{
									// パスを画像名にしておく
									string sTex = pInEffect.Replace( extension, string.Empty );
									sTex = sTex.Replace("Data\\bg\\effect", string.Empty);
									for ( int i = 0; i < m_transitionSprite.Length; i++ )
									{
										if ( sTex == m_transitionSprite[ i ].name )
										{
											// トランジションで使用する画像をセットする
											obj.GetComponent<RawImage>().material.SetTexture( "_RuleTex", m_transitionSprite[ i ] );
											break;
										}
									}

									// ブレンディングのかけ方を決める
									obj.GetComponent<RawImage>().material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));

									// 最初の状態を初期化しておく
									obj.GetComponent<RawImage>().material.SetFloat("_Rule", 0.0f);

									// 処理に使う時間をデータとして保存しておく
									effectState.TimeEffect = time;
									// Update turns these into _Rule = (Time.time - TimeStart) /
									// TimeEffect clamped to 1, so time counts in seconds; e.g.
									// time 2 started at 10.0 gives _Rule 0.5 at 11.0.
									effectState.TimeStart = Time.time;

									// エフェクト中状態にしておく
									effectState.SetEffectState( ADVEffectStates.EffectState.TRANSITION, true );

									// 最初に透明度を不透明にしておく
									obj.GetComponent<RawImage>().color = Color.white;
								}
								break;

							// 2D動画（MPD形式）
							case ".mdm":
								// For .mdm, and for any other extension, no transition is set up,
								// yet STATE_EFFECT_RUN is still raised below.
								break;
						}
					}
					// 読み込んでいなければ既存モード
					else
					{
						// アニメーション用
						ADVScriptAnime tween = obj.GetComponent<ADVScriptAnime>();

						// Material and RawImage both start at alpha 0 so the tween can fade the
						// image in; while the tween runs, Update copies the RawImage color into
						// _Color.
						obj.GetComponent<RawImage>().material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0.0f));
						
						// 最初の状態を初期化しておく
						obj.GetComponent<RawImage>().material.SetFloat("_Rule", 0.0f);

						// 透明度を透明にしておく
						obj.GetComponent<RawImage>().color = new Color(1.0f, 1.0f, 1.0f,0.0f);
						
						// アニメーション機能があったら
						if (tween != null)
						{
							// アニメーション指定
							tween.AddVerAnimation(ADVScriptAnime.AnimeKind.ANIME_COLOR, -1, 255.0f, 255.0f, 255.0f, 255.0f, time);
							// Tween id -1 fades every channel to 255 on a 0-255 scale over time,
							// and it is started only when that id is not already running.
							if (!tween.IsVerAnimationRun(-1))
							{
								tween.AddVerAnimationStart(-1);
							}
						}
					}
					// While this state is set, Update polls every numbered object and clears the
					// state once none is moving.
					m_main.SetADVState(ADVMain.ADV_STATE.STATE_EFFECT_RUN, true);
				}
			}

			// 表示
			obj.GetComponent<RawImage>().enabled = true;

			// 最後に表示した画像を保存する
			m_main.SetLastWindow(obj);

			return true;
		}

		return false;
	}
	/// <summary>
	/// 移動
	/// </summary>
	public bool EffectOut(int no, int time, string pOutEffect)
	{
		GameObject obj = GetEffectMenu(no);
		
		// 登録されている画像なら表示
		if (obj != null)
		{
			if (obj.GetComponent<ADVObjBody>() == null)
			{
				return false;
			}

			obj = obj.GetComponent<ADVObjBody>().m_body;

			//@判定に使ったコンポーネントの初期化を行う
			ADVEffectStates effectState = obj.GetComponent<ADVEffectStates>();
			// CLOSE is set again only at the end of the non-skip branch, after any transition
			// setup, so Update removes the object only once its transition or fade is done.
			effectState.SetEffectState(ADVEffectStates.EffectState.CLOSE, false);
			effectState.SetEffectState(ADVEffectStates.EffectState.TRANSITION, false);

			// スキップならすぐ破棄
			if (m_main.IsEffectSkip())
			{
				// 登録しているのなら破棄
				Destroy(obj.transform.parent.gameObject);

				// マップからも削除しておく
				m_effectNo2Menu.Remove(no);
			}
			else
			{
				// 時間があったらエフェクトをかける
				if (time >= 0)
				{
					// 画面効果を読み込んでいたら
					if ( pOutEffect != null && pOutEffect != string.Empty )
					{
						string extension = System.IO.Path.GetExtension( pOutEffect );
						switch ( extension )
						{
							// 画面効果(透明+画面効果)
							case ".png":
								{
									// パスを画像名にしておく
									string sTex = pOutEffect.Replace( extension, string.Empty );
									sTex = sTex.Replace("Data\\bg\\effect", string.Empty);
									for ( int i = 0; i < m_transitionSprite.Length; i++ )
									{
										if ( sTex == m_transitionSprite[ i ].name )
										{
											// トランジションで使用する画像をセットする
											obj.GetComponent<RawImage>().material.SetTexture( "_RuleTex", m_transitionSprite[ i ] );
											break;
										}
									}

									// ブレンディングのかけ方を決める
									obj.GetComponent<RawImage>().material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
									
									// 最初の状態を初期化しておく
									obj.GetComponent<RawImage>().material.SetFloat("_Rule", 0.0f);
									
									// 処理に使う時間をデータとして保存しておく
									effectState.TimeEffect = time;
									// Same rule-texture transition as EffectIn; because CLOSE is
									// set below, Update destroys the object when _Rule reaches 1.
									effectState.TimeStart = Time.time;
									
									// エフェクト中状態にしておく
									effectState.SetEffectState( ADVEffectStates.EffectState.TRANSITION, true );
									
									// 最初に透明度を不透明にしておく
									obj.GetComponent<RawImage>().color = Color.white;
								}
								break;

							// 2D動画（MPD形式）
							case ".mdm":
								break;
						}
					}
					// 読み込んでいなければ既存モード
					else
					{
						// アニメーション用
						ADVScriptAnime tween = obj.GetComponent<ADVScriptAnime>();

						// Seeds _Color from the current tint so the fade starts from the image as
						// it is, then tween id -2 takes alpha to 0.
						obj.GetComponent<RawImage>().material.SetColor("_Color", obj.GetComponent<RawImage>().color);

						// 最初の状態を初期化しておく
						obj.GetComponent<RawImage>().material.SetFloat("_Rule", 0.0f);

						// アニメーション機能があったら
						if (tween != null)
						{
							// アニメーション指定
							tween.AddVerAnimation(ADVScriptAnime.AnimeKind.ANIME_COLOR, -2, 255.0f, 255.0f, 255.0f, 0.0f, time);
							if (!tween.IsVerAnimationRun(-2))
							{
								tween.AddVerAnimationStart(-2);
							}
						}
					}
				}
				//立ち絵が繰り返さないために、残さず表示する。
				else
				{
					// With a negative time nothing animates, so Update removes the object on its
					// next pass through the CLOSE-only branch.
					m_main.SetLastWindow(obj);
				}

				//@進行完了を判定、フラグを立てる
				effectState.SetEffectState(ADVEffectStates.EffectState.CLOSE, true);
				// From here Update treats the object as closing and destroys it once no transition
				// or tween remains.
				m_main.SetADVState(ADVMain.ADV_STATE.STATE_EFFECT_RUN, true);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// シーン中の情報を初期化する
	/// </summary>
	public void EffectInit()
	{
		// プレハブがある限り破棄
		int[] keys = new int[m_effectNo2Menu.Keys.Count];
		// Destroys every registered root, the parent of each stored body, before both maps are
		// emptied.
		m_effectNo2Menu.Keys.CopyTo(keys, 0);
		for (int i = 0; i < keys.Length; ++i)
		{
			int no = keys[i];
			GameObject obj = null;
			m_effectNo2Menu.TryGetValue(no, out obj);
			if (obj != null)
			{
				Destroy(obj.transform.parent.gameObject);
			}
		}

		// マップをクリアする
		m_effectNo2Menu.Clear();
		//プレハブの履歴をクリアする
		m_effectNo2Addres.Clear();
	}


	/// <summary>
	/// 動かしているかどうか
	/// </summary>
	public bool IsRunAnime()
	{
		// Becomes true as soon as one registered body has an ADVScriptAnime for which both
		// IsChaeckRunSpriteAnime and IsVerAnimationRun are true; an empty map gives false.
		bool run = false;

		int[] keys = new int[m_effectNo2Menu.Keys.Count];
		m_effectNo2Menu.Keys.CopyTo(keys, 0);
		for (int i = 0; i < keys.Length; ++i)
		{
			int no = keys[i];
			GameObject manager = null;
			m_effectNo2Menu.TryGetValue(no, out manager);
			if (manager != null)
			{
				ADVScriptAnime tween = manager.GetComponent<ADVScriptAnime>();
				if (tween != null)
				{
					if (tween.IsChaeckRunSpriteAnime())
					{
						// 一応チェックしている
						if (tween.IsVerAnimationRun())
						{
							// 移動中
							run = true;
							break;
						}
					}
				}
			}
		}

		return run;
	}

	/// <summary>
	/// 保存
	/// </summary>
	public SaveData[] Save(out int effectnum)
	{
		// With nothing registered this returns null and effectnum 0; otherwise it builds one
		// record per number, in the dictionary's key order.
		effectnum = m_effectNo2Menu.Count;
		SaveData[] saveData = (effectnum == 0) ? null : new SaveData[effectnum];

		// データを配列分作成
		for (int f = 0; f < effectnum; ++f)
		{
			saveData[f] = new SaveData();
		}

		int i = 0;
		int[] keys = new int[m_effectNo2Menu.Keys.Count];		// 重ねているプレハブの数
		m_effectNo2Menu.Keys.CopyTo(keys, 0);					// キーを取得
		for (int f = 0; f < keys.Length; ++f)
		{
			int no = keys[f];
			saveData[i].key = no;

			// 最後に読んだ画像のアドレスを保存する
			string addres = null;
			m_effectNo2Addres.TryGetValue(no, out addres);
			if (addres != null)
			{
				// ファイル名を各項目に保存していく
				Array.Copy(addres.ToCharArray(), saveData[i].imageAddress, addres.ToCharArray().Length);
			}
			
			// 指定の番号からオブジェクトを作成
			GameObject element 	= null;
			m_effectNo2Menu.TryGetValue(no, out element);
			if (element != null)
			{
				// つじつまを合わせるためのデータ
				ADVScriptAnime tween = element.GetComponent<ADVScriptAnime>();
				if (tween != null)
				{
					// セルセットのファイル
					if ( tween.ChangeSpriteAddress != null )
					{
						string addresCS = tween.ChangeSpriteAddress;
						Array.Copy( addresCS.ToCharArray(), saveData[ i ].imageChangeAddress, addresCS.ToCharArray().Length );
					}

					// panell分割数格納
					tween.GetCutNum( out saveData[i].xCutNum, out saveData[i].yCutNum );
					// カットの幅と高さ格納
					tween.GetCutWidthHeight( out saveData[i].cutWidth, out saveData[i].cutHeight );

					// Fills the fixed 50-slot arrays by reference, and Load later skips any slot
					// whose id is 0.
					tween.ConvertAnimeDictionaryToArray(ref saveData[i].Animation, ref saveData[i].AnimeNo);//Dictionary to Array変換
					
					saveData[i].startAnimeNo = tween.GetStartAnimeNo();
					
					// 最初に指定したアニメーション
					Vector3 pos;
					Vector3 scl;
					Quaternion rot;
					Color col;
					int sprite;
					// Position, scale, rotation and color are copied into the packed structs field
					// by field, and sprite is stored as UV, which Load passes on to
					// RequestSpriteCut.
					tween.GetFastValue(out pos, out scl, out rot, out col, out sprite);
					saveData[i].position.x = pos.x;
					saveData[i].position.y = pos.y;
					saveData[i].position.z = pos.z;
					saveData[i].scale.x = scl.x;
					saveData[i].scale.y = scl.y;
					saveData[i].scale.z = scl.z;
					saveData[i].rot.x = rot.x;
					saveData[i].rot.y = rot.y;
					saveData[i].rot.z = rot.z;
					saveData[i].rot.w = rot.w;
					saveData[i].color.r = col.r;
					saveData[i].color.g = col.g;
					saveData[i].color.b = col.b;
					saveData[i].color.a = col.a;
					saveData[i].UV = sprite;
					// 時間
					saveData[i].elapsedTime = tween.GetAnimeElapsedTime();
				}

				// 個別にマテリアルのセットを確認する
				if (element.GetComponent<RawImage>().material == m_main.m_addBlendMat)
				{
					saveData[i].isSetAddMat = true;
				}
				else
				{
					saveData[i].isSetAddMat = false;
				}

				// 半転させるためのピボットの位置
				saveData[i].pivot.x = element.GetComponent<RectTransform>().pivot.x;
				saveData[i].pivot.y = element.GetComponent<RectTransform>().pivot.y;
				saveData[i].isMoviePlay = false;
				saveData[i].isMovieLoop = false;

				//@透明かどうかを記録する
				saveData[i].isEnableImage = element.GetComponent<RawImage>().enabled;

			}

			i++;
		}
		return saveData;
	}

	/// <summary>
	/// ロード
	/// </summary>
	public void Load(int effectNum, SaveData[] data)
	{
		// 初期化する
		Init();
		EffectInit();

		// データ数分回す
		for (int i = 0; i < effectNum; ++i)
		{
			string file;
			// new string over the whole buffer keeps the NUL padding, which EffectLoad trims at
			// the first NUL.
			if ( data[ i ].imageChangeAddress[ 0 ] != '\0' )
			{
			// セルセットのファイル名を取得
				file = new string( data[ i ].imageChangeAddress );
			}
			else {
				// ロードする画像名を取得
				file = new string(data[i].imageAddress);
			}
			// 取得した番号と画像名でロード
			EffectLoad(data[i].key, file, false);

			GameObject element = null;
			m_effectNo2Menu.TryGetValue(data[i].key, out element);
			if (element != null)
			{
				// ゴーストが書きなおした情報へ変更する
				// 画像の位置変更
				element.GetComponent<ADVScriptAnime>().m_moveTransform.localPosition = new Vector3(data[i].position.x, data[i].position.y, data[i].position.z);
				// 画像の大きさ変更
				element.GetComponent<ADVScriptAnime>().m_scaleTransform.localScale = new Vector3(data[i].scale.x, data[i].scale.y, data[i].scale.z);
				// 画像の回転変更
				element.GetComponent<ADVScriptAnime>().m_roteTransform.localRotation = new Quaternion(data[i].rot.x, data[i].rot.y, data[i].rot.z, data[i].rot.w);
				// 画像の色変更
				element.GetComponent<RawImage>().color = new Color(data[i].color.r, data[i].color.g, data[i].color.b, data[i].color.a);

				// 擬似的なリスタートアニメーションの始点をセット
				element.GetComponent<ADVScriptAnime>().VerAnimationClear(data[i].pivot.x * data[i].scale.x, data[i].pivot.y * data[i].scale.y);
				// VerAnimationClear uses pivot times scale as the start point, e.g. pivot 0.5 and
				// scale 2 give 1, and the list is then rebuilt from the saved slots.
				element.GetComponent<ADVScriptAnime>().ReInit();
				for (int j = 0; j < ANIME_MAX; ++j)
				{
					// Slots with id 0 are empty and are skipped.
					if (data[i].AnimeNo[j] != 0 && data[i].Animation != null)
					{
						// 各アニメーション項目格納
						element.GetComponent<ADVScriptAnime>().AddVerAnimation(data[i].Animation[j].kind, data[i].AnimeNo[j], data[i].Animation[j].x, data[i].Animation[j].y, data[i].Animation[j].z, data[i].Animation[j].w, data[i].Animation[j].time, data[i].Animation[j].firstNo, data[i].Animation[j].nextNo, data[i].Animation[j].state);
					}
				}
				element.GetComponent<ADVScriptAnime>().InitRunAnimeList();
				
				// 格納したアニメーションの中から、始点にするアニメーションを格納
				element.GetComponent<ADVScriptAnime>().AddVerAnimationStart(data[i].startAnimeNo);

				// 取得した時間を格納
				element.GetComponent<ADVScriptAnime>().SetAnimeElapsedTime(data[i].elapsedTime);

				// 取得したパネル数を格納
				if ( data[ i ].xCutNum > 1 || data[ i ].yCutNum > 1 )
				{
					// 取得したパネル数で画像を切る
					element.GetComponent<ADVLoadRawImageOnly>().RequestSpriteCut( data[ i ].xCutNum, data[ i ].yCutNum, data[ i ].xCutNum * data[ i ].cutWidth, data[ i ].yCutNum * data[ i ].cutHeight, data[ i ].UV );
				}

				// Additive blending is switched on through m_main for the whole scene; otherwise
				// the saved color is also pushed into the material's _Color.
				if (data[i].isSetAddMat == true)
				{
					m_main.SetAddBlend(true);
				}
				else
				{
					element.GetComponent<RawImage>().material.SetColor("_Color", new Color(data[i].color.r, data[i].color.g, data[i].color.b, data[i].color.a));
				}
				//@透明かどうか
				element.GetComponent<RawImage>().enabled = data[i].isEnableImage;
			}
		}
	}

	/// <summary>
	/// 読み込みを停止する
	/// </summary>
	public void ControlLoad(bool off)
	{
		// Forwards the flag to the ADVLoadRawImageOnly on every registered body and skips bodies
		// without one.
		GameObject element = null;
		int[] keys = new int[m_effectNo2Menu.Keys.Count];
		m_effectNo2Menu.Keys.CopyTo(keys, 0);
		
		// 登録されているすべての画像に対してアニメーション処理
		for (int i = 0; i < keys.Length; ++i)
		{
			int no = keys[i];

			// 指定の番号からオブジェクトを作成
			m_effectNo2Menu.TryGetValue(no, out element);
			if (element != null)
			{
				// 登録している画像情報にアニメーション
				ADVLoadRawImageOnly load = element.GetComponent<ADVLoadRawImageOnly>();
				if (load != null)
				{
					load.ControlLoad(off);
				}
			}
		}
	}
	
	void Start()
	{
		// Load also calls Init, so whichever of the two runs first creates the maps.
		Init();
	}

	void Init()
	{
		if (m_isInit)
		{
			return;
		}

		// プレハブ番号とプレハブアドレスを保存するためのマップ
		m_effectNo2Menu = new Dictionary<int, GameObject>();
        m_effectNo2Addres = new Dictionary<int, string>();
		
		// 初期化済みにしておく
		m_isInit = true;
	}
	
	void Update()
	{
		// エフェクト中なら
		if ( m_main.IsADVState( ADVMain.ADV_STATE.STATE_EFFECT_RUN ) )
		{
			// element配列分まわす
			int[] keys = new int[m_effectNo2Menu.Keys.Count];
			// Keys are copied first because objects can be removed from the map inside the loop.
			m_effectNo2Menu.Keys.CopyTo( keys, 0 );
			
			// 動かすものがあるかどうかの判定（なかったらSTATE_ANIMATE_RUN = OFF）
			bool isAnimeRun = false;

			// 登録されているすべての画像に対してアニメーション処理
			for ( int i = 0; i < keys.Length; ++i )
			{
				int no = keys[ i ];

				// 背景が削除されない不具合が出ていたので、フラグをセットした後に破棄するようにした。
				// そのため、画面にいる場合は、破棄前には必ず消滅させるためのデータを持っている必要がある。
				// （ADV移行前にムービーを流していた場合は、背景が表示されたままになる。）
				// 別の不具合が更新で出たので、破棄する時に破棄フラグを立てるように変更。
				bool isRemove = false;

				// 指定の番号からオブジェクトを作成
				GameObject element 	= null;
				m_effectNo2Menu.TryGetValue(no, out element);
				if ( element != null )
				{
					// トランジションで動いている
					if ( element.GetComponent<ADVEffectStates>().IsEffectState(ADVEffectStates.EffectState.TRANSITION) )
					{
						// 指定の時間が過ぎてたら破棄
						float fTimeStart = element.GetComponent<ADVEffectStates>().TimeStart;
						float fTimeEffect = element.GetComponent<ADVEffectStates>().TimeEffect;

						// Fraction of the transition that is done; e.g. TimeStart 10, TimeEffect 2
						// and Time.time 11 give 0.5.
						float elapsed = ( Time.time - fTimeStart ) / fTimeEffect;

						// At 1 or more the value is clamped, and the object is destroyed only if
						// CLOSE is set, so a finished EffectIn stays on screen.
						if ( elapsed >= 1.0f )
						{
							elapsed = 1.0f;

							if ( element.GetComponent<ADVEffectStates>().IsEffectState( ADVEffectStates.EffectState.CLOSE ) )
							{
								isRemove = true;
							}
						}
						else
						{
							isAnimeRun = true;
						}

						element.GetComponent<RawImage>().material.SetFloat( "_Rule", elapsed );
					}
					// There is an effect setting.
					else if ( element.GetComponent<ADVScriptAnime>().IsVerAnimationRun() )
					{
						// A running tween drives RawImage.color, and copying it into _Color keeps
						// the material in step with the fade.
						element.GetComponent<RawImage>().material.SetColor( "_Color", element.GetComponent<RawImage>().color );
						isAnimeRun = true;
					}
					else if ( element.GetComponent<ADVEffectStates>().IsEffectState( ADVEffectStates.EffectState.CLOSE ) )
					{
						// Objects that EffectOut closed with a negative time, or whose fade has
						// ended, reach this branch.
						isRemove = true;
					}
				}

				// 消滅させるフラグがTrueになっていたら削除する。
				if( isRemove == true && element != null )
				{
					// オブジェクトを破棄
					Destroy( element.transform.parent.gameObject );

					// マップからも削除しておく
					m_effectNo2Menu.Remove( no );
				}
			}
			// 実際に動かしているものの有無を見る
			if ( !isAnimeRun )
			{
				// すべて終了したことを知らせる
				m_main.SetADVState( ADVMain.ADV_STATE.STATE_EFFECT_RUN, false );
			}
		}
	}

	/// <summary>
	/// シーン中の情報を初期化する
	/// </summary>
	public void AllReset()
	{
		// プレハブ関連
		EffectInit();
	}

	IEnumerator AdjustParentSizeCor(GameObject obj) {
		// The first yield lets EffectLoad return from StartCoroutine and set STATE_LOADING_ASYNC
		// before the loading check runs.
		yield return null;
		while (m_main.IsLoadingAsync()) {
			yield return null;
		}
		AdjustParentSize(obj);
	}

	void AdjustParentSize(GameObject obj) {
		// Copies the body's sizeDelta to its parent so the root matches the loaded image's size.
		GameObjectEx.GetParent(obj).GetComponent<RectTransform>().sizeDelta = obj.GetComponent<RectTransform>().sizeDelta;
	}

	/// <summary>
	/// effact番号で持っているオブジェクトを取得する
	/// 持っていなければ作成して保存
	/// </summary>
	GameObject GetEffectMenu(int no, bool bCreat = true)
	{
		// Returns the root instance, not the stored body; bCreat false would give null for an
		// unknown number, but every caller here uses the default of true.
		GameObject obj 	= null;
		GameObject body = null;
		
		// アドレスから持っている表示用オブジェクトを取得する
		m_effectNo2Menu.TryGetValue(no, out body);
		// オブジェクトを持っていたたら
		if (body != null)
		{
			obj = GameObjectEx.GetParent(body.transform);
		}
		// 無ければ新しく作成してリストに加える
		else if ( bCreat )
		{
			obj = GameObject.Instantiate(m_baseObject);
			m_effectNo2Menu.Add(no, obj.GetComponent<ADVObjBody>().m_body);

			// 拡大縮小してしまうので最初に戻しておく
			Vector3 vtemp = obj.transform.position;
			vtemp.Set(obj.transform.position.x, obj.transform.position.y, obj.transform.position.z);

			// 作成時に親の子にしておく
			obj.transform.SetParent(transform, false);
			// Local z is -no, so number 3 sits at z -3, and the sort below orders children by this
			// value.
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, (float)(-no));

			// 立ち絵が上に行くバグが発生するので、子の中でzソートする。
			for( int i = 0; i < transform.childCount - 1; i++ )
			{
				for( int j = i; j < transform.childCount; j++ )
				{
					// Zが手前の方が小さい？思ったのと逆だ。
					if( transform.GetChild( i ).localPosition.z < transform.GetChild( j ).localPosition.z )
					{
						// iは奥側
						transform.GetChild( j ).SetSiblingIndex( i );
					}
				}
			}

			// A new body starts hidden until EffectIn shows it.
			if (obj.GetComponent<ADVObjBody>().m_body.GetComponent<RawImage>() != null)
			{
				obj.GetComponent<ADVObjBody>().m_body.GetComponent<RawImage>().enabled = false;
			}
		}



		// 最初に表示するときにコントローラーをそろえる
		if ( obj != null )
		{
			// Every lookup, of a new or an existing object, passes the current MSGRUN_STATE_JUMP
			// state to the body's loader.
			ADVLoadRawImageOnly loadRawImage = obj.GetComponent<ADVObjBody>().m_body.GetComponent<ADVLoadRawImageOnly>();
			if ( loadRawImage != null )
			{
				loadRawImage.ControlLoad( m_main.IsADVState( ADVMain.ADV_STATE.MSGRUN_STATE_JUMP ) );
			}
		}

		return obj;
	}

	// とりあえずメンバ変数も初期化
	public void ReleaseResource() {
		// Destroys every object and empties both maps, then drops the references to the transition
		// textures.
		AllReset();
		for ( int i = 0; i < m_transitionSprite.Length; ++i )
		{
			m_transitionSprite[ i ] = null;
		}
	}
}

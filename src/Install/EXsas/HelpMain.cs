/*
 * Entry component of the help scene: it hides the canvas, waits until HelpData reports finished,
 * builds the help buttons from that data and then shows the canvas.
 */
using System.Collections;
using UnityEngine;

namespace HELP
{
	public class HelpMain : SceneMainBase
	{
		[SerializeField]
		private HelpData i_Data;
		[SerializeField]
		private HelpBtnMg i_BtnMg;
		[SerializeField]
		private GameObject i_Canvas;

		void Awake()
		{
			i_Canvas.SetActive(false);
			base.Awake();
		}

		#region private
		/// <summary>
		/// 初期化処理をコルーチンで行う
		/// </summary>
		IEnumerator Init()
		{
			// Polls IsFinish once per frame; Initialization runs only after it returns true.
			while (!i_Data.IsFinish())
				yield return null;

			i_BtnMg.Initialization(i_Data);

			i_Canvas.SetActive(true);
		}
		#endregion private

		void Start()
		{
			StartCoroutine(Init());
		}
		void Update()
		{

		}

		/// <summary>
		/// シーンを削除する
		/// </summary>
		public void DelScene()
		{
			// Removes the help scene with no transition effect.
			SceneManager.SetSceneDel(SceneManager.GAME_SCENE.HELP, SceneManager.TRANS_EFFECT.NONE);
		}
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

public class SceneManager : MonoBehaviour
{
#if UNITY_EDITOR
	public enum GAME_SCENE {
		MAIN = 0,
		TITLE = 1,
		MENU = 2,
		ADV = 3,
		HOME = 4,
		GACHA = 5,
		FORMATION = 6,
		BATTLE = 7,
		QUEST = 8,
		REMODEL = 9,
		RESULT = 10,
		COLLECTION = 11,
		SHOP = 12,
		EVENT = 13,
		HELP = 14,
		EXERCISES = 15,
		EQUIP_ITEM = 16,
		SPECIAL_EXERCISES = 17,
		MAINTENANCE = 18,
		MODEL_DEBUG = 19,
		TERRAIN_MODEL_DEBUG = 20,
		
		SCENE_MAX
	}
#else
	public enum GAME_SCENE
	{
		MAIN,
		TITLE,
		MENU,
		ADV,
		HOME,
		GACHA,
		FORMATION,
		BATTLE,
		QUEST,
		REMODEL,
		RESULT,
		COLLECTION,
		SHOP,
		EVENT,
		HELP,
		EXERCISES,
		EQUIP_ITEM,
		SPECIAL_EXERCISES,
		MAINTENANCE,

        /** debug用 **/
        MODEL_DEBUG,
		TERRAIN_MODEL_DEBUG,

		SCENE_MAX
	}
#endif

	enum SceneControlKind
	{
		ADD,
		DELETE,
		CHANGE,
		NON,
	}

	public enum TRANS_EFFECT{
		NONE,
		RULE,
		NORMAL_RULE,
		LOADING_RULE,
		LOADING,
	}

	private static GAME_SCENE s_previousScene = GAME_SCENE.TITLE;		// 直前のシーン
	public static GAME_SCENE PreviousScene
	{
		get{ return s_previousScene; }
	}

	public enum SCENE_TYPE {
		NORMAL,
		PRELOAD,
	}

	private struct GENERATE_SCENE{
		public GAME_SCENE scene;
		public SCENE_TYPE type;
	}
	private List<GENERATE_SCENE> m_scene = new List<GENERATE_SCENE>();
	private List<int> m_tempScene = new List<int>();
	private List<TRANS_EFFECT> m_isEffect = new List<TRANS_EFFECT>();
	private List<GAME_SCENE[]> m_BackLoadList = new List<GAME_SCENE[]>();

	public RenderTexture m_renderTex;
	public Material m_material;
	public AudioMixer m_audioMixer;
	public ButtonControlOnOff m_btnOnOff;
	public Image m_iLoadingImg;
	public Image m_iLoadAnimImg;
	private DataManager m_dataManager;
	
	public Camera m_MainCamera;

	public static void SetBackScene( params GAME_SCENE[] backLoad ){
		s_Instance.StartCoroutine(s_Instance.BackLoadScene(backLoad));
	}

	public static GameObject GetSceneObj(SceneManager.GAME_SCENE scene)
	{
		return s_Instance.GetSceneObject(scene);
	}

	public static GAME_SCENE GetSceneForeFront()
	{
		if( s_Instance == null ){
			return SceneManager.GAME_SCENE.SCENE_MAX;
		}
		return s_Instance.m_scene.Count > 0 ? s_Instance.m_scene[s_Instance.m_scene.Count-1].scene : SceneManager.GAME_SCENE.SCENE_MAX;
	}

	private object m_lockScene = new object();

	private static SceneManager s_Instance;
	/**
	* アクティブなシーンが変更中か返す
	*/
	private bool m_isSwitch = false;
	public static bool IsSwitchScene(){
		if( s_Instance == null ){
			return false;
		}
		return s_Instance.m_isSwitch;
	}
	private GameObject m_rawImage;
	//シーン変更用バックグラウンドレンダリングキャンセル
	private Camera[] m_camera = new Camera[CAMERA_MAX];
	private const int CAMERA_MAX = 32;

	public SpineLoading m_SpineLoading;

	public static void SetScene(GAME_SCENE inScene, TRANS_EFFECT effect = TRANS_EFFECT.NONE){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add ((int)inScene);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (null);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetScene(GAME_SCENE inScene, TRANS_EFFECT effect, params GAME_SCENE[] backLoad){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add((int)inScene);
			s_Instance.m_isEffect.Add(effect);
			s_Instance.m_BackLoadList.Add (backLoad);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetSceneAdd(GAME_SCENE inScene, TRANS_EFFECT effect = TRANS_EFFECT.NONE){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add((int)inScene+(int)GAME_SCENE.SCENE_MAX);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (null);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetSceneAdd(GAME_SCENE inScene, TRANS_EFFECT effect, params GAME_SCENE[] backLoad){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add ((int)inScene+(int)GAME_SCENE.SCENE_MAX);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (backLoad);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetSceneDel(GAME_SCENE inScene, TRANS_EFFECT effect = TRANS_EFFECT.NONE){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add ((int)inScene - (int)GAME_SCENE.SCENE_MAX);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (null);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetSceneDel(GAME_SCENE inScene, TRANS_EFFECT effect, params GAME_SCENE[] backLoad){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add ((int)inScene - (int)GAME_SCENE.SCENE_MAX);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (backLoad);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetSceneDelAll(TRANS_EFFECT effect){
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add ((int)GAME_SCENE.MAIN - (int)GAME_SCENE.SCENE_MAX);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (null);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static void SetSceneBack(TRANS_EFFECT effect = TRANS_EFFECT.RULE){
		if( s_Instance.m_scene.Count == 0 ){
			return;
		}
		lock (s_Instance.m_lockScene) {
			s_Instance.m_tempScene.Add ((int)s_Instance.GetNowScene () - (int)GAME_SCENE.SCENE_MAX);
			s_Instance.m_isEffect.Add (effect);
			s_Instance.m_BackLoadList.Add (null);
			s_Instance.m_btnOnOff.SetButtonControlOnOff (false);
		}
	}

	public static bool IsScene(GAME_SCENE scene){
		
		if (s_Instance == null) {
			return false;
		}
		
		//シーンの最終判定（今存在しそうなシーン）
		for (int i = 0; i < s_Instance.m_scene.Count; i++) {
			if (s_Instance.m_scene [i].scene == scene) {
				return true;
			}
		}

		//入る予定のシーン
		for (int i = 0; i < s_Instance.m_tempScene.Count; i++) {
			if (s_Instance.m_tempScene [i] >= (int)GAME_SCENE.SCENE_MAX) {
				GAME_SCENE compScene = (GAME_SCENE)(s_Instance.m_tempScene [i] - (int)GAME_SCENE.SCENE_MAX);
				if (compScene == scene) {
					return true;
				}
			} else if (s_Instance.m_tempScene [i] < 0) {
				GAME_SCENE compScene = (GAME_SCENE)(s_Instance.m_tempScene [i] + (int)GAME_SCENE.SCENE_MAX);
				if (compScene == scene) {
					return true;
				}
			} else {
				GAME_SCENE compScene = (GAME_SCENE)s_Instance.m_tempScene [i];
				if (compScene == scene) {
					return true;
				}
			}
		}
		//現在処理されているシーン
		if(s_Instance.m_currentProcessScene == scene){
			return true;
		}
		
		return false;
	}

	private IEnumerator ErrorSceneProcess(GAME_SCENE inScene, LoadSceneMode mode){

		ErrorDialogManager.AddError(this, false, "Error processing scene: "+inScene.ToString() );

		AsyncOperation async = null;
		bool waiting = true;
		while(waiting)
		{
			yield return ErrorDialogManager.PlayerAnswer();

			if(ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETURN){
				waiting = false;
				yield return async;
			}
			else if(ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETRY){
				async = UnitySceneManager.LoadSceneAsync ((int)inScene, mode);
				if( async != null ){
					ErrorDialogManager.EndError(this);
					waiting = false;		///リトライで呼び出されたコルーチンを直前まで戻す処理
					yield return async;
				}
				else{
					ErrorDialogManager.AddError(this, false, "Error processing scene after retry: "+inScene.ToString() );
				}
			}
		}
	}

	public static bool IsLoadScene(GAME_SCENE inScene){
		return s_Instance.IsLoadedScene (inScene);
	}

	public static void SetActiveScene(GAME_SCENE inScene, bool active){
		Scene setScene = s_Instance.GetScene (inScene);
		if (!setScene.isLoaded) {
			return;
		}

		GameObject[] gObjArray = setScene.GetRootGameObjects ();
		for (int i = 0; i < gObjArray.Length; i++) {
			if (gObjArray [i].name == setScene.name) {
				gObjArray [i].SetActive (active);
				break;
			}
		}
	}

	public static DataManager GetDataManager(){
		if (s_Instance != null){
			return s_Instance.m_dataManager;
		}
		return null;
	}

	public static bool IsCreateInstance()
	{
		return ( s_Instance != null );
	}

	public static void IsMainCamera(bool Is)
	{
		if (s_Instance != null){
			s_Instance.m_MainCamera.gameObject.SetActive(Is);
		}
	}

	private void FadeOut(){
	}

	private void FadeIn(){
	}

	private float m_fadeParam;
	private const float FADE_SPEED = 0.04f;
	private const string m_DataName = "Data";
	private IEnumerator FadeOutRule(){

		m_rawImage.SetActive(true);

		int cameraNum = 0;
		cameraNum = Camera.GetAllCameras (m_camera);

		int ruleCameraNo = -1; 
		for (int i = 0; i < cameraNum; i++)
		{
			if (m_camera[i].name == "RuleCamera")
			{
				ruleCameraNo = i;
				break;
			}
		}

		for (int i = 0; i < cameraNum; i++)
		{
			if (i != ruleCameraNo)
			{
				if (m_camera [i].targetTexture == null) {
					m_camera [i].targetTexture = m_renderTex;
				}
			}
		}

		while (m_fadeParam < 1f) {
			m_fadeParam += FADE_SPEED;
			if( m_fadeParam > 1f ){
				m_fadeParam = 1f;
			}
			m_material.SetFloat("_Rule" , m_fadeParam);
			m_audioMixer.SetFloat("MasterVolume", Mathf.Lerp (-80f, 0f, 1f - m_fadeParam));

			yield return m_fadeParam;
		}

		for (int i = 0; i < cameraNum; i++)
		{
			if (i != ruleCameraNo)
			{
				if (m_camera [i].targetTexture == m_renderTex) {
					m_camera [i].targetTexture = null;
				}
			}
		}

	}

	private IEnumerator FadeInRule(){

		int cameraNum = 0;
		cameraNum = Camera.GetAllCameras (m_camera);

		int ruleCameraNo = -1; 
		for (int i = 0; i < cameraNum; i++)
		{
			if (m_camera[i].name == "RuleCamera")
			{
				ruleCameraNo = i;
				break;
			}
		}

		for (int i = 0; i < cameraNum; i++)
		{
			if (i != ruleCameraNo)
			{
				if (m_camera [i].targetTexture == null) {
					m_camera [i].targetTexture = m_renderTex;
				}
			}
		}

		m_audioMixer.SetFloat("MasterVolume", Mathf.Lerp (-80f, 0f, 1f));

		while (m_fadeParam > 0f) {
			m_fadeParam -= 0.12f;
			if( m_fadeParam < 0f ){
				m_fadeParam = 0f;
			}
			m_material.SetFloat("_Rule" , m_fadeParam);
			yield return m_fadeParam;
		}

		for (int i = 0; i < cameraNum; i++)
		{
			if (i != ruleCameraNo)
			{
				if (m_camera [i].targetTexture == m_renderTex) {
					m_camera [i].targetTexture = null;
				}
			}
		}

		m_rawImage.SetActive(false);
	}

	public IEnumerator FadeOutLoading(){

		m_iLoadingImg.raycastTarget = true;
		m_audioMixer.SetFloat("MasterVolume", Mathf.Lerp (-80f, 0f, 1f));
		m_fadeParam = 1f;

		while (m_fadeParam > 0.0f) {
			m_fadeParam -= FADE_SPEED;
			if( m_fadeParam < 0f ){
				m_fadeParam = 0f;
			}
			Color col = m_iLoadingImg.color;
			col.a = m_fadeParam;
			m_iLoadingImg.color = col;
			m_iLoadAnimImg.color = col;

			if( m_fadeParam < 0.5f ){
				m_SpineLoading.SetActive(false);
			}

			yield return m_fadeParam;
		}
		m_iLoadingImg.raycastTarget = false;

		yield return null;
	}
	
	public IEnumerator FadeInLoading(){

		m_iLoadingImg.raycastTarget = true;
		m_fadeParam = 0f;
		while (m_fadeParam < 1f) {
			m_fadeParam += FADE_SPEED;
			if( m_fadeParam > 1f ){
				m_fadeParam = 1f;
			}
			Color col = m_iLoadingImg.color;
			col.a = m_fadeParam;
			m_iLoadingImg.color = col;
			m_iLoadAnimImg.color = col;

			m_audioMixer.SetFloat("MasterVolume", Mathf.Lerp (-80f, 0f, 1f - m_fadeParam));

			yield return m_fadeParam;
		}
		m_iLoadingImg.raycastTarget = false;
		yield return null;
	}

	private GAME_SCENE m_currentProcessScene = GAME_SCENE.MAIN;

	private IEnumerator SceneDel(GAME_SCENE inScene, TRANS_EFFECT effect, GAME_SCENE[] backLoad = null ){
		yield return SceneTrans(inScene, -1, effect, backLoad, SceneControlKind.DELETE );
	}

	private IEnumerator SceneAdd(GAME_SCENE inScene, TRANS_EFFECT effect, GAME_SCENE[] backLoad = null ){
		yield return SceneTrans(inScene, 1, effect, backLoad, SceneControlKind.ADD );
	}

	private IEnumerator SceneChange(GAME_SCENE inScene, TRANS_EFFECT effect, GAME_SCENE[] backLoad = null ){
		yield return SceneTrans(inScene, 0, effect, backLoad, SceneControlKind.CHANGE );
	}

	private IEnumerator SceneDelAll(GAME_SCENE inScene, TRANS_EFFECT effect, GAME_SCENE[] backLoad = null ){
		yield return SceneTrans(GAME_SCENE.TITLE, -10, effect, null, SceneControlKind.DELETE );
	}

	public static bool ignorePreload;

	private IEnumerator SceneTrans(GAME_SCENE inScene, int param, TRANS_EFFECT effect, GAME_SCENE[] backLoad = null, SceneControlKind sceneCtlkind = SceneControlKind.NON) {

		RodCoreExtensions.LogFormat ("~~~~ {0}  SceneTrans param:{1} eff:{2}", inScene, param, effect);

		// シーン切り替え直前

		// 直前のシーンを保存
		s_previousScene = GetNowScene();

		// キャンセル所持シーンがない場合は新規格納
		if( !s_sceneCancelled ){
			s_cancelledScene = inScene;
		}

		if (ignorePreload) {
			ignorePreload = false;
		} else if (sceneCtlkind != SceneControlKind.DELETE) {	// 外すシーンのデータは先読みしない
			switch (inScene) {
			case GAME_SCENE.TITLE:
				break;
			case GAME_SCENE.HOME:
				ServerData.PreloadHomeData ();
				break;
			case GAME_SCENE.COLLECTION:
				ServerData.PreloadCollectionData ();
				break;
			case GAME_SCENE.QUEST:
				ServerData.PreloadQuestData ();
				break;
			case GAME_SCENE.BATTLE:
				ServerData.PreloadBattleData ();
				break;
			case GAME_SCENE.FORMATION:
				ServerData.PreloadFormationData ();
				break;
			case GAME_SCENE.REMODEL:
				ServerData.PreloadRemodelData ();
				break;
			case GAME_SCENE.SHOP:
				ServerData.PreloadShopData ();
				break;
			case GAME_SCENE.GACHA:
				ServerData.PreloadGatchaData ();
				break;
			case GAME_SCENE.EXERCISES:
				ServerData.PreloadExercisesData ();
				break;
			case GAME_SCENE.SPECIAL_EXERCISES:
				ServerData.PreloadSpecialExercisesData ();
				break;
			case GAME_SCENE.ADV:
				ServerData.PreloadAdvData ();
				break;
			case GAME_SCENE.EVENT:
				ServerData.PreloadEventData ();
				break;
			case GAME_SCENE.HELP:
				ServerData.PreloadHelpData ();
				break;
			}
		}

		yield return null;

		// メモリアンロード
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();

		m_fadeParam = 0f;

		Input.SetInputAccess (Input.INPUT_ACCESS_KIND.FADE, false);

		switch( effect ){
		case TRANS_EFFECT.RULE:
			yield return FadeOutRule ();
			break;
		case TRANS_EFFECT.LOADING:
			m_SpineLoading.SetActive(true);
			yield return FadeInLoading ();
			break;
		default:
			FadeOut ();
			break;
		}

		SceneEndProcess();

		// シーン切り替えの前にデータマネージャの終了カ処理しない限り、動的初期化されるので消さない
		if (s_sceneCancelled) {
			GetDataManager ().ProcessingSwitchBefore (s_cancelledScene, inScene);
		} else {
			GetDataManager ().ProcessingSwitchBefore (GetNowScene (), inScene);
		}

		switch( sceneCtlkind ){
		case SceneControlKind.CHANGE:
			// 自身の解放
			LoadReleaseWhenSwitchScene();
			// 自身以外の管理オーディオの停止
			StopAudioWhenSwitchScene();
			yield return null;
			break;
		}

		MenuMain.m_isSceneChange = inScene != GAME_SCENE.ADV;		// ※過度に共有されすぎてやばい
		MenuMain.m_isSceneHome = ( inScene == GAME_SCENE.HOME || inScene == GAME_SCENE.HELP );			// ※過度に共有されすぎてやばい

		// ResourceLoadのアンロード
		ResourceManager.ClearCache();

		if (param < 0) {
			if (param == -10) {
				//すべて消す
				for (int i = m_scene.Count - 1; i >= 0; i--) {
					var async = UnitySceneManager.UnloadSceneAsync ((int)m_scene [i].scene);
					yield return async;
				}
			} else {
				var async = UnitySceneManager.UnloadSceneAsync ((int)inScene);
				yield return async;
			}
		} else {
			LoadSceneMode mode = LoadSceneMode.Single;
			if (param > 0) {
				mode = LoadSceneMode.Additive;
			}
			AsyncOperation async = UnitySceneManager.LoadSceneAsync ((int)inScene, mode);

			//生存してる？
			if( async == null ){
				var error = ErrorSceneProcess(inScene, mode);
				yield return error;

				//Returnは戻り
				if( ErrorDialogManager.IsReturn() ){
					m_rawImage.SetActive(false);
					m_isSwitch = false;
					yield break;
				}
				else if( error.Current is AsyncOperation ){
					async = (AsyncOperation)error.Current;
				}
			}

			var check_time = Time.realtimeSinceStartup;

			yield return SceneActiveProcess(async, inScene, mode);
			//Returnは戻り
			if( ErrorDialogManager.IsReturn() ){
				m_rawImage.SetActive(false);
				m_isSwitch = false;
				yield break;
			}
		}

		//-----

		if (backLoad != null) {
			yield return BackLoadScene (backLoad );
		}

		// シーン切り替え

		// ロード

		switch( effect ){
		case TRANS_EFFECT.RULE:
			yield return FadeInRule ();
			break;
		case TRANS_EFFECT.LOADING:
			yield return FadeOutLoading ();
			break;
		default:
			FadeIn ();
			break;
		}

		// シーン切り替えの前にデータマネージャの終了カ処理しない限り、動的初期化されるので消さない
		if (s_sceneCancelled) {
			s_sceneCancelled = false;
			GetDataManager ().ProcessingSwitchAfter (s_cancelledScene, inScene);
		} else {
			GetDataManager ().ProcessingSwitchAfter (GetNowScene (), inScene);
		}

		//シーン初期化表示
		if (inScene != GAME_SCENE.MAINTENANCE) {
			yield return TuatrialManager.InitProcess (inScene);
		}

		GENERATE_SCENE gScene;
		gScene.scene = inScene;
		gScene.type = SCENE_TYPE.NORMAL;

		lock (m_lockScene) {
			if( param < 0 ){
				//シーンを削除
				if( m_scene.Count > 0 ){
					if( param == -10 ){
						for( int i = m_scene.Count-1; i >=0; i--){
							m_scene.Remove(m_scene[i]);
						}
						//一応入れておく
						m_scene.Add(gScene);
					}
					else{
						for( int i = m_scene.Count-1; i >=0; i--){
							if( m_scene[i].scene == inScene ){
								m_scene.Remove(m_scene[i]);
								break;
							}
						}
					}
				}
			}
			else if( param > 0 ){
				//シーンの追加
				m_scene.Add(gScene);
			}
			else{
				m_scene.Clear ();
				m_scene.Add(gScene);
			}
			if (backLoad != null) {
				gScene.type = SCENE_TYPE.PRELOAD;
				for (int i = 0; i < backLoad.Length; i++) {
					gScene.scene = backLoad [i];
					m_scene.Add(gScene);
				}
			}

			m_isSwitch = false;
			Input.SetInputAccess (Input.INPUT_ACCESS_KIND.FADE, true);
		}
		s_Instance.m_btnOnOff.SetButtonControlOnOff(true);

		m_currentProcessScene = SceneManager.GAME_SCENE.MAIN;
		yield return null;

		UpdateEventDragThreshold();

		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
	}

	static bool s_sceneCancelled = false;
	static GAME_SCENE s_cancelledScene = GAME_SCENE.MAIN;
	public static void CancelSceneLoad(){
		if (s_Instance == null) {
			return;
		}

		// 現在実行しているコルーチンを停止
		s_Instance.StopAllCoroutines ();

		SceneManager.GAME_SCENE sceneNext = SceneManager.GAME_SCENE.HOME;
		s_sceneCancelled = true;

		if (s_Instance.m_scene != null && s_Instance.m_scene.Count > 0) {
			// ホーム画面をキャンセル時のシーン切り替え先にしないためのキャンセル処理
			sceneNext = s_Instance.GetNowScene ();
		}

		s_Instance.StartCoroutine(
			s_Instance.SceneChange ( sceneNext, TRANS_EFFECT.LOADING )		// 直前の場所に戻す
			);
	}

	private void UpdateEventDragThreshold()
	{
		// タッチのドラッグ判定しきい値更新
		int threshold = 5; // 5(pixel)
		UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Mathf.Max (threshold, (int)(threshold * Screen.dpi / 125f));
	}

	private bool IsLoadedScene(GAME_SCENE inScene){
		for (int i = 0; i < m_scene.Count; i++) {
			if (m_scene [i].scene == inScene) {
				return true;
			}
		}
		return false;
	}

	private GAME_SCENE GetNowScene (){
		for (int i = m_scene.Count - 1; i >= 0; i--) {
			if (m_scene [i].type == SCENE_TYPE.NORMAL) {
				return m_scene [i].scene;
			}
		}
		return GAME_SCENE.TITLE;
	}

	private IEnumerator BackLoadScene (GAME_SCENE[] backScene ) {
		AsyncOperation[] async = new AsyncOperation[backScene.Length];
		Scene[] isScene = new Scene[backScene.Length];

		for (int i = 0; i < async.Length; i++) {
			if (GetScene (backScene [i]).isLoaded == false) {
				async [i] = UnitySceneManager.LoadSceneAsync ((int)backScene[i], LoadSceneMode.Additive);
			}
		}

		for (int i = 0; i < async.Length; i++) {
			if( async[i] == null ){
				continue;
			}
			while (!async [i].isDone) {
				yield return null;
			}
			while (!isScene [i].isLoaded) {
				yield return null;
				isScene [i] = GetScene (backScene [i]);
			}
			GameObject[] SceneRoot = isScene[i].GetRootGameObjects();
			for (int j = 0; j < SceneRoot.Length; j++) {
				if (SceneRoot[j].name == GetScene (backScene [i]).name) {
					if (SceneRoot [j].GetComponent<SceneActive> () == null) {
						SceneRoot[j].SetActive(false);
					}
					break;
				}
			}
		}
	}

	private GameObject GetSceneObject(Scene scene){
		if (scene.isLoaded == false) {
			return null;
		}
		GameObject[] gObjArray = scene.GetRootGameObjects();
		for (int i = 0; i < gObjArray.Length; i++) {
			if (gObjArray[i].name == scene.name) {
				return gObjArray[i];
			}
		}
		return null;
	}

	private GameObject GetSceneObject(GAME_SCENE inScene){
		return GetSceneObject (GetScene (inScene));
	}

	private Scene GetScene (GAME_SCENE scene){
		for (int i = 0; i < UnitySceneManager.sceneCount; i++) {
			if (UnitySceneManager.GetSceneAt (i).buildIndex == (int)scene) {
				return UnitySceneManager.GetSceneAt (i);
			}
		}
		Scene tempScene = new Scene ();
		return tempScene;
	}

	private IEnumerator SceneActiveProcess(AsyncOperation async, GAME_SCENE inScene, LoadSceneMode mode = LoadSceneMode.Single ){
		
		yield return ErrorDialogManager.GenerateWait(async);
		//プログレスが行ってなかったら死んでる
		if (!async.isDone || async.progress < 0.9f ) {
			yield return ErrorSceneProcess(inScene, mode);
			if (ErrorDialogManager.IsReturn()) {
				yield break;
			}
		}

		//シーンが有効かチェック
		Scene testScene = GetScene (inScene); 
		if (testScene.isLoaded == false) {
			yield return ErrorSceneProcess (inScene, mode);
			if (ErrorDialogManager.IsReturn()) {
				yield break;
			}
		}

		//シーンが用意できているか
		GameObject sceneObj = null;
		while (sceneObj == null) {
			sceneObj = GetSceneObject (inScene);
			yield return null;
		}

		BaseMain baseMain = sceneObj.GetComponent<BaseMain> ();
		if (baseMain != null) {
			baseMain.Active ();
		}

		SceneDataBase LoadBase = sceneObj.FindComponent<SceneDataBase>( sceneObj.name + m_DataName );
		if (LoadBase != null) {
			yield return LoadBase.LoadDataUpdate ();
		}
	}

	void LoadReleaseWhenSwitchScene()
	{
		var resrouceObject = GameObject.Find("ResourceManager");
		if( resrouceObject == null )
		{
			return;
		}

		var goStocker = new List<GameObject>();
		goStocker.Clear();

		// ResourceManager.ResourceBody対象のオブジェクトの名前を変更して別名にすることで DONT_DESTROY_ON_LOAD で保存されているオブジェクトでも再度取れるようにしている処理
		var resourceBody = resrouceObject.GetComponent<ResourceManager.ResourceBody>();
		while( resourceBody != null )
		{
			resourceBody.LoadReleaseWhenSwitchScene();

			// ResourceManagerは次のフレーム終わりに消えるから下準備としてnameを空に
			resrouceObject.name = string.Empty;

			// 次に避ける
			resrouceObject = GameObject.Find("ResourceManager");
			if( resrouceObject != null )
			{
				resourceBody = resrouceObject.GetComponent<ResourceManager.ResourceBody>();
			}
			else{
				resourceBody = null;
			}
		}
		ResourceManager.isResourceManagerEnable = false;
	}

	void StopAudioWhenSwitchScene()
	{
	}

	private void SceneEndProcess(){
		GameObject nowObj = GetSceneObject (GetNowScene ());
		if (nowObj != null) {
			BaseMain nowMain = nowObj.GetComponent<BaseMain> ();
			if (nowMain != null) {
				nowMain.NonActive ();
			}
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
		if (s_Instance == null) {
			s_Instance = this;
		}

		lock (m_lockScene) {
			m_scene.Clear ();
			m_isSwitch = false;
		}

		if( m_rawImage == null ){
			m_rawImage = gameObject.transform.Find ("RawImage").gameObject;
		}
		m_rawImage.SetActive (false);

		Init();
	}

	//------

	void Init()
	{
		if (m_dataManager == null) {
			m_dataManager = new DataManager ();

			//MonoBehaviorの関連付け
			m_dataManager.InitDataMgr(m_audioMixer);
		}
	}
		
	//----- 更新 -----
	void Update(){
		lock (m_lockScene) {
			if (m_isSwitch == false && m_tempScene.Count > 0) {
				m_isSwitch = true;
				if (m_tempScene [0] >= (int)GAME_SCENE.SCENE_MAX) {
					m_currentProcessScene = (GAME_SCENE)(m_tempScene [0] - (int)GAME_SCENE.SCENE_MAX);
					StartCoroutine (SceneAdd(m_currentProcessScene, m_isEffect[0], m_BackLoadList[0] ));
				} else if(m_tempScene [0] == (int)GAME_SCENE.MAIN - (int)GAME_SCENE.SCENE_MAX){
					StartCoroutine (SceneDelAll (SceneManager.GAME_SCENE.SCENE_MAX, m_isEffect[0] ));
				}
				else if (m_tempScene [0] < 0) {
					m_currentProcessScene = (GAME_SCENE)(m_tempScene [0] + (int)GAME_SCENE.SCENE_MAX);
					StartCoroutine (SceneDel(m_currentProcessScene, m_isEffect[0], m_BackLoadList[0]));
				} else {
					m_currentProcessScene = (GAME_SCENE)m_tempScene [0];
					StartCoroutine (SceneChange(m_currentProcessScene, m_isEffect[0], m_BackLoadList[0] ));
				}
				m_tempScene.RemoveAt (0);
				m_isEffect.RemoveAt (0);
				m_BackLoadList.RemoveAt (0);
			}
		}
	}
}

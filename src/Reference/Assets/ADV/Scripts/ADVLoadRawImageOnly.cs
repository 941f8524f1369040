/*
 * Loads an image file through ResourceManager into the RawImage on the same GameObject and, on the
 * coroutine path, reports completion to ADVMain by clearing STATE_LOADING_ASYNC.
 * RequestLoadRawImage does nothing once ControlLoad has turned loading off. Otherwise it runs
 * LoadBGSync, or the LoadBG coroutine, which is the default because m_isSynchronis starts false.
 * Both paths release the manager, force a collection and run CutSprite. RequestSpriteCut applies
 * its cut at once to the texture already shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ADVLoadRawImageOnly : MonoBehaviour {
		
	ResourceManager	resMag;

	private int m_width;
	private int m_height;
	private bool m_isSynchronis = false;

	// ファイルの読み込みを行うか
	private bool m_isNoLoading = false;
	
	// 画像切り用
	private bool m_isCut = false;
	private int m_xCnt;
	private int m_yCnt;
	private float m_widthCnt;
	private float m_heightCnt;
	private int m_UV;

	/// <summary>
	/// Returns true when loading is turned off, and m_isSynchronis otherwise. In the default
	/// asynchronous mode this gives false, and the LoadBG coroutine, once started, clears
	/// STATE_LOADING_ASYNC later.
	/// </summary>
	public bool RequestLoadRawImage( string pname, ADVMain advMain, int width=-1, int height=-1 ){

		if( m_isNoLoading ){
			return true;
		}
		
		RawImage	image = GetComponent<RawImage>();
	
		if( image != null ){
			m_width = width;
			m_height = height;
			if( m_isSynchronis ){
				LoadBGSync( pname, image );
			} else {
				image.StartCoroutine( LoadBG( pname, image, advMain ));
			}
		}
		
		m_isCut = false;
		
		return m_isSynchronis;
	}
	
	/**
	 *	スプライトシートをカットしたときのパラメータを設定
	 */
	public void RequestSpriteCut( int xCnt, int yCnt, float width, float height, int UV ){
		m_isCut = true;
		m_xCnt = xCnt;
		m_yCnt = yCnt;
		m_widthCnt = width;
		m_heightCnt = height;
		m_UV = UV;
		
		// カットの設定代入と、画像切りを行う
		CutSprite();
	}

	/**
	 * ADV側の画像読み込みをしないかどうかの設定
	 */
	public void ControlLoad( bool off ){
		// While this is true, RequestLoadRawImage returns at once without touching the RawImage.
		m_isNoLoading = off;
	}
	
	void LoadBGSync( string name, RawImage image ){
		
		// 前回の画像が残っていたら破棄する
		if( resMag != null ){
			if( resMag.IsLoading() ){
				resMag.ReleaseResource();
				resMag.Finalization();
				resMag = null;
			}
		}
		// A manager that has finished loading is simply replaced; only one that is still loading
		// is released and finalized first.
		resMag = new ResourceManager();
		
		int file = name.LastIndexOf( "\\" );
		string	fileName = name.Substring( file );
		fileName = fileName.Replace( "\\", string.Empty );
		string	folderName = name.Remove( file );
		
		if( ! resMag.LoadResourceAsync( folderName, fileName )){
			resMag = null;
			return;
		}
		
		byte[]	texBytes = null;

		if( ! resMag.IsLoading() ){
			texBytes = resMag.UpdateResource();
		}

		if( texBytes != null ){
			
			Texture2D	cloneTexture = new Texture2D(1,1);
			cloneTexture.LoadImage( texBytes );
			image.texture = cloneTexture;
			
			// 画像がアクティブ化していても、imageの取得で画像名がnoneになるため
			image.texture.name = fileName;
			// A negative width or height means the texture's own size: -1 with a 1280-pixel-wide
			// texture gives 1280.
			int width = ( m_width < 0 ) ? cloneTexture.width : m_width;
			int height = ( m_height < 0 ) ? cloneTexture.height : m_height;
			RectTransform	materialTf = image.GetComponent<RectTransform>();
			materialTf.sizeDelta = new Vector2( width, height );
			
			// オリジナル画像のサイズに変更する
			image.SetNativeSize();

			// 最大サイズに収める
			width = ( materialTf.sizeDelta.x > 1920 ) ? 1920 : (int)materialTf.sizeDelta.x;
			// Together with the width line, this clamps each axis on its own after SetNativeSize.
			// 2560x1440 becomes 1920x1080, and 2560x1000 becomes 1920x1000, so the aspect ratio is
			// not kept.
			height = ( materialTf.sizeDelta.y > 1080 ) ? 1080 : (int)materialTf.sizeDelta.y;
			materialTf.sizeDelta = new Vector2( width, height );
		}
	    //後始末
		resMag.ReleaseResource();
		resMag.Finalization();
		resMag = null;
		texBytes = null;
	    //強制的にメモリを開放
	    System.GC.Collect();

		// 画像切り
		CutSprite();
	}

    IEnumerator LoadBG( string name, RawImage image, ADVMain advMain )
    {
		// 前回の画像が残っていたら破棄する
		if( resMag != null ){
			if( resMag.IsLoading() ){
				resMag.ReleaseResource();
				resMag.Finalization();
				resMag = null;
			}
		}
		resMag = new ResourceManager();
		
		int file = name.LastIndexOf( "\\" );
		string	fileName = name.Substring( file );
		fileName = fileName.Replace( "\\", string.Empty );
		string	folderName = name.Remove( file );
		
		// Even when the request fails, control reaches SetADVState, so the loading state is
		// cleared on failure as well.
		if( ! resMag.LoadResourceAsync( folderName, fileName, null, true )){
			resMag = null;
			// 呼び出し元が読み込み中にしてから解除する
			yield return null;
			advMain.SetADVState( ADVMain.ADV_STATE.STATE_LOADING_ASYNC, false );
			yield break;
		}
		
        yield return null;

		// ロード完了まで待つ
		byte[]	texBytes = null;

		while( true ){
			if( ! resMag.IsLoading() ){
				texBytes = resMag.UpdateResource();
				break;
			}			
			yield return null;
		}

		if( texBytes != null ){
			
			// This path neither names the texture nor clamps it to 1920x1080 as LoadBGSync does.
			Texture2D	cloneTexture = new Texture2D(1,1);
			cloneTexture.LoadImage( texBytes );
			image.texture = cloneTexture;

			int width = ( m_width < 0 ) ? cloneTexture.width : m_width;
			int height = ( m_height < 0 ) ? cloneTexture.height : m_height;
			image.GetComponent<RectTransform>().sizeDelta = new Vector2( width, height );
			
			// オリジナル画像のサイズに変更する
			image.SetNativeSize();
		} 

	    //後始末
		resMag.ReleaseResource();
		resMag.Finalization();
		resMag = null;
		texBytes = null;
	    //強制的にメモリを開放
	    System.GC.Collect();
		
		// 画像切り
		CutSprite();

		// Cleared last, after the texture, size and cut are in place.
		advMain.SetADVState( ADVMain.ADV_STATE.STATE_LOADING_ASYNC, false );
    }
	
    /**
	 * 画像切り
	 */
	void CutSprite(){
		if( m_isCut ){
			if( GetComponent<ADVScriptAnime>() != null ){
				GetComponent<ADVScriptAnime>().SetCut( m_xCnt, m_yCnt, m_widthCnt, m_heightCnt, m_UV );
			}
		}
		// Cleared after every call, so each set of cut parameters is applied once.
		m_isCut = false;
	}
}

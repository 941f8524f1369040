/*
 * Loads an image file through ResourceManager into the Image component on the same GameObject,
 * replacing its sprite, and can then pass sprite-sheet cut parameters to ADVScriptAnime.
 * RequestLoadImage runs LoadBGSync while m_isSynchronis is true and the LoadBG coroutine
 * otherwise. Both paths split the path, get the bytes, build a texture and sprite, size the
 * RectTransform, release the manager and then run CutSprite. The sync path runs CutSprite before
 * RequestLoadImage clears m_isCut, so RequestSpriteCut must be called before RequestLoadImage for
 * the cut to take effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ADVLoadImageOnly : MonoBehaviour {
		
	/// <summary>
	/// Created anew for each load and set to null once its bytes are used or the load request
	/// fails.
	/// </summary>
	ResourceManager	resMag;

	private int m_width;
	private int m_height;
	private bool m_isCut = false;
	private int m_xCnt;
	private int m_yCnt;
	private float m_widthCnt;
	private float m_heightCnt;
	private int m_UV;

	private bool m_isSynchronis = true;

	/// <summary>
	/// Texture and sprite from the last successful load, kept so ReleaseLoaded can destroy them
	/// before the next load; only one pair is held at a time.
	/// </summary>
	private Texture2D m_texture;
	private Sprite m_sprite;

	/// <summary>
	/// width and height default to -1, which means the loaded texture's own size is used. If the
	/// GameObject has no Image, nothing is loaded, but any pending cut request is still discarded.
	/// </summary>
	public void RequestLoadImage( string pname, int width=-1, int height=-1 ){
	
		Image	image = GetComponent<Image>();
	
		if( image != null ){
			m_width = width;
			m_height = height;
			if( m_isSynchronis ){
				LoadBGSync( pname, image );
			} else {
				image.StartCoroutine( LoadBG( pname, image ));
			}
		}
		
		m_isCut = false;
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
	}
	
	/// <summary>
	/// IsLoading is checked only once, right after the request, so the bytes are used only if the
	/// load has already finished. Otherwise no sprite is set, but the manager is still released and
	/// CutSprite still runs.
	/// </summary>
	void LoadBGSync( string name, Image image ){
		
		// 前回の画像が残っていたら破棄する
		if( resMag != null && resMag.IsLoading() ){
			resMag.ReleaseResource();
			resMag.Finalization();
			resMag = null;
			resMag = new ResourceManager();
		} else {
			resMag = new ResourceManager();
		}
		
		// Splits at the last backslash: "bg\\room01" gives file 2, fileName "room01" and
		// folderName "bg". A name with no backslash makes LastIndexOf return -1, and Substring
		// then throws.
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
			
			ReleaseLoaded();
			// The 1x1 size is a placeholder because LoadImage resizes the texture to the decoded
			// image. The sprite covers the whole texture and has a bottom-left pivot.
			Texture2D	cloneTexture = m_texture = new Texture2D(1,1);
			cloneTexture.LoadImage( texBytes );
			image.sprite = m_sprite = Sprite.Create( cloneTexture, 
				new Rect(0 , 0 , cloneTexture.width , cloneTexture.height ), Vector2.zero );
			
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
	}
	
    IEnumerator LoadBG( string name, Image image )
    {
		// 前回の画像が残っていたら破棄する
		if( resMag != null && resMag.IsLoading() ){
			resMag.ReleaseResource();
			resMag.Finalization();
			resMag = null;
			resMag = new ResourceManager();
		} else {
			resMag = new ResourceManager();
		}
		
		int file = name.LastIndexOf( "\\" );
		string	fileName = name.Substring( file );
		fileName = fileName.Replace( "\\", string.Empty );
		string	folderName = name.Remove( file );
		
		if( ! resMag.LoadResourceAsync( folderName, fileName, null, true )){
			resMag = null;
			yield break;
		}
		
        yield return null;

		// ロード完了まで待つ
		byte[]	texBytes = null;

		// Polls once per frame until the manager stops loading; UpdateResource may still return
		// null.
		while( true ){
			if( ! resMag.IsLoading() ){
				texBytes = resMag.UpdateResource();
				break;
			}			
			yield return null;
		}

		if( texBytes != null ){
			
			ReleaseLoaded();
			Texture2D	cloneTexture = m_texture = new Texture2D(1,1);
			cloneTexture.LoadImage( texBytes );
			image.sprite = m_sprite = Sprite.Create( cloneTexture, 
				new Rect(0 , 0 , cloneTexture.width , cloneTexture.height ), Vector2.zero );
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
    }
	
	private void ReleaseLoaded(){
		// Destroys both objects so an image that is replaced does not keep its sprite and texture
		// alive.
		if( m_sprite != null ) Destroy( m_sprite );
		if( m_texture != null ) Destroy( m_texture );
		m_sprite = null;
		m_texture = null;
	}

	/**
	 * 画像切り
	 */
	void CutSprite(){
		if( m_isCut ){
			if( this.GetComponent<ADVScriptAnime>() != null ){
				this.GetComponent<ADVScriptAnime>().SetCut( m_xCnt, m_yCnt, m_widthCnt, m_heightCnt, m_UV );
			}
		}
		// Cleared whether or not a cut was applied, so cut parameters affect at most one load.
		m_isCut = false;
	}
}

/*
 * Displays loaded assets in a UI Image. Setting m_show makes Update start Show, which loads one
 * named file as raw bytes, decodes it into a texture and puts it on m_image. The context-menu
 * action loads the chara_dmg_cut list and uses the nested AssetCollection to group the entries for
 * m_cutInId. It then loads each group with its own ResourceManager, merges the sprites and shows
 * the one named for the id and the d0/d1 flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace TORBERO
{
  public class TORBEROResourceViewer : MonoBehaviour
  {
  [Header("Byte Sprites")]
  [SerializeField]
  private Image m_image;

  [SerializeField]
  private string m_assetName;
  [SerializeField]
  private uint m_assetVariant;
  [SerializeField]
  private string m_fileName;

  [SerializeField]
  private bool m_show;

  [Header("Battle Cut In Sprites")]
  [SerializeField]
  private uint m_cutInId;

  [SerializeField]
  private byte m_cutInD;

  void Update()
  {
    // Clearing the flag first means one inspector toggle starts exactly one Show coroutine instead
    // of one per frame.
    if( m_show )
    {
      m_show = false;
      StartCoroutine( Show() );
    }
  }

  IEnumerator Show()
  {
    ResourceManager res = new ResourceManager();
    bool success = res.LoadResourceAsync( m_assetName, m_fileName, null );

    if( success )
    {
      // The wait dialog appears only after the load has started; if LoadResourceAsync reports
      // failure, nothing is shown or changed.
      LoadWaitDlgManager.LoadStart( true, 0.5f );

      while( res.IsLoading() )
      {
        yield return null;
      }

      LoadWaitDlgManager.LoadEnd();

      byte[] data = res.UpdateResource();
      if( data != null )
      {

        // The 1x1 texture is a placeholder: LoadImage resizes it to the decoded image, so the
        // width and height read next are the file's pixel size. The zero pivot below anchors the
        // sprite at its bottom-left corner.
        Texture2D texture = new Texture2D( 1, 1 );

        texture.LoadImage( data );
        m_image.GetComponent<RectTransform>().sizeDelta = new Vector2( texture.width, texture.height );
        m_image.sprite = Sprite.Create( texture, new Rect( 0f, 0f, texture.width, texture.height ), Vector2.zero );

      }

      // The image is activated even when no bytes came back, in which case it keeps its previous
      // sprite.
      m_image.gameObject.SetActive( true );
      res.Finalization();
    }
  }

  [ContextMenu( "Test Dmg Cut In Sprite" )]
  public void TestDmgCutSprite()
  {
    StartCoroutine( LoadBattleDmgCutSprite() );
  }

  IEnumerator LoadBattleDmgCutSprite()
  {
    LoadWaitDlgManager.LoadStart( true, 0.5f );

    ResourceManager resList = null;
    resList = new ResourceManager();
    // AssetCollection keeps the list returned here and reads it again in AddId, after the manager
    // that produced it has been finalized.
    resList.LoadListAsync( "chara_dmg_cut", false );

    AssetCollection assetCollection = new AssetCollection( resList.UpdatList() );
    resList.ReleaseResource();
    resList.Finalization();
    resList = null;

    // Only m_cutInId is added, so the collection holds at most one group, and one manager is
    // created per group.
    assetCollection.AddId( m_cutInId );

    ResourceManager[] res = new ResourceManager[ assetCollection.Collection.Count ];
    for( int j = 0; j < assetCollection.Collection.Count; j++ )
    {
      res[j] = new ResourceManager();
    }

    int resIndex = 0;
    foreach( KeyValuePair<uint, ResourceManager.ResourceList> rl in assetCollection.Collection )
    {
      // Managers are paired with groups in dictionary iteration order; if any load fails to start,
      // the coroutine stops there.
      if( res[resIndex++].LoadResourceAllAsync( "chara_dmg_cut", ( int )rl.Key, rl.Value, true, false, false, true ) == false )
      {
        yield break;
      }
    }

    bool doneLoading = false;
    // Polls every manager each frame until none reports loading, then yields once more before
    // moving on.
    while( !doneLoading )
    {
      doneLoading = true;
      for( int j = 0; j < assetCollection.Collection.Count; j++ )
      {
        if( res[j].IsLoading() == true )
        {
          doneLoading = false;
        }
      }
      yield return null;
    }

    Dictionary<string, Sprite> spriteAry = new Dictionary<string, Sprite>();
    for( int j = 0; j < assetCollection.Collection.Count; j++ )
    {
      Dictionary<string, Sprite> spriteBuf = res[j].UpdateSpriteAryResource();
      foreach( KeyValuePair<string, Sprite> sprite in spriteBuf )
      {
        // Sprites from all groups merge into one map keyed by name; Dictionary.Add throws if two
        // groups share a sprite name.
        spriteAry.Add( sprite.Key, sprite.Value );
      }
      res[j].ReleaseResource();
      res[j].Finalization();
      res[j] = null;
    }

    if ( spriteAry == null )
    {
      yield break;
    }

    // D3 pads to at least three digits, so id 7 looks up "007_d0" when m_cutInD is 0 and "007_d1"
    // for any other value, while id 1234 gives "1234_d1". If no sprite has that name, the image
    // keeps its old sprite and size.
    string numStr = m_cutInId.ToString( "D3" );

    if( m_cutInD == 0 )
    {
      numStr = numStr + "_d0";
    }
    else
    {
      numStr = numStr + "_d1";
    }

    LoadWaitDlgManager.LoadEnd();

    if( spriteAry.ContainsKey( numStr ) )
    {
      m_image.sprite = spriteAry[numStr];
      m_image.GetComponent<RectTransform>().sizeDelta = new Vector2( spriteAry[numStr].texture.width, spriteAry[numStr].texture.height );
    }
  }

  /// <summary>
  /// Splits one raw asset list into per-id ResourceLists so each id can be loaded by its own
  /// ResourceManager; AddId fills Collection and AddDelayedId fills DelayedCollection.
  /// </summary>
  private class AssetCollection
  {
    private Dictionary<uint, ResourceManager.ResourceList> m_collection;
    public Dictionary<uint, ResourceManager.ResourceList> Collection { get { return m_collection; } }
    
    private Dictionary<uint, ResourceManager.ResourceList> m_delayedCollection;
    public Dictionary<uint, ResourceManager.ResourceList> DelayedCollection { get { return m_delayedCollection; } }
    
    private ResourceManager.ResourceList m_rawList;

    public AssetCollection( ResourceManager.ResourceList itemList )
    {
      m_collection = new Dictionary<uint, ResourceManager.ResourceList>();
      m_delayedCollection = new Dictionary<uint, ResourceManager.ResourceList>();
      m_rawList = itemList;
    }

    public void AddId( uint id )
    {
      // A null or empty raw list leaves the collection unchanged. For the chara_dmg_cut list an id
      // matches its _d0 and _d1 variants; for any other list only the bare three-digit name
      // matches.
      if( m_rawList.list != null && m_rawList.list.Count > 0 )
      {
        for( int i = 0; i < m_rawList.list.Count; ++i )
        {
          if( m_rawList.name == "chara_dmg_cut" )
          {
            if( m_rawList.list[i].assetName == id.ToString( "D3" ) + "_d0" || m_rawList.list[i].assetName == id.ToString( "D3" ) + "_d1" )
            {
              if( !m_collection.ContainsKey( id ) )
              {
                // The group is created on the first match and reuses the raw list's name, so each
                // id maps to one group.
                m_collection.Add( id, new ResourceManager.ResourceList( m_rawList.name ) );
              }

              // The ushort cast keeps only the low 16 bits of id, and the Contains check stops
              // repeated calls from adding an entry the list already reports as present.
              ResourceManager.AssetInfo setInfo = new ResourceManager.AssetInfo( m_rawList.list[i].assetName, ( ushort )id );
              if( !m_collection[id].list.Contains( setInfo ) )
              {
                m_collection[id].list.Add( setInfo );
              }
            }
          }
          else if( m_rawList.list[i].assetName == id.ToString( "D3" ) )
          {
            if( !m_collection.ContainsKey( id ) )
            {
              m_collection.Add( id, new ResourceManager.ResourceList( m_rawList.name ) );
            }

            ResourceManager.AssetInfo setInfo = new ResourceManager.AssetInfo( m_rawList.list[i].assetName, ( ushort )id );
            if( !m_collection[id].list.Contains( setInfo ) )
            {
              m_collection[id].list.Add( setInfo );
            }
          }
        }
      }
    }

    public void AddDelayedId( uint id )
    {
      if( m_rawList.list != null && m_rawList.list.Count > 0 )
      {
        for( int i = 0; i < m_rawList.list.Count; ++i )
        {
          if( m_rawList.name == "chara_dmg_cut" )
          {
            if( m_rawList.list[i].assetName == id.ToString( "D3" ) + "_d0" || m_rawList.list[i].assetName == id.ToString( "D3" ) + "_d1" )
            {
              if( !m_delayedCollection.ContainsKey( id ) )
              {
                m_delayedCollection.Add( id, new ResourceManager.ResourceList( m_rawList.name ) );
              }

              ResourceManager.AssetInfo setInfo = new ResourceManager.AssetInfo( m_rawList.list[i].assetName, ( ushort )id );
              if( !m_delayedCollection[id].list.Contains( setInfo ) )
              {
                m_delayedCollection[id].list.Add( setInfo );
              }
            }
          }
          else if( m_rawList.list[i].assetName == id.ToString( "D3" ) )
          {
            if( !m_delayedCollection.ContainsKey( id ) )
            {
              m_delayedCollection.Add( id, new ResourceManager.ResourceList( m_rawList.name ) );
            }

            ResourceManager.AssetInfo setInfo = new ResourceManager.AssetInfo( m_rawList.list[i].assetName, ( ushort )id );
            if( !m_delayedCollection[id].list.Contains( setInfo ) )
            {
              m_delayedCollection[id].list.Add( setInfo );
            }
          }
        }
      }
    }
  }
  }
}

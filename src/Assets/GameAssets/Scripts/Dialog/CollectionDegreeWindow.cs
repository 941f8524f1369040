/*
 * Shows a window of selectable degree buttons together with a count and a maximum. OnDisplay
 * creates one button per id the first time, or again when the id count changes, marks the button
 * whose number equals selectId and activates the window. Disabling the window asks the stored
 * MilitaryHistory to update its degree.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionDegreeWindow : MonoBehaviour {

	[SerializeField]
	private GameObject	_BtnParentObj	= null;
	[SerializeField]
	private GameObject	_BtnPrefab		= null;
	[SerializeField]
	private Text		_TextNm			= null;
	[SerializeField]
	private Text		_TextMax		= null;

	private List<CollectionDegreeBtn>	m_BtnList		= new List<CollectionDegreeBtn>();
	private MilitaryHistory				m_History		= null;

	public void IsActive( bool Is )
	{
		gameObject.SetActive( Is );
	}

	public void OnDisplay( int[] id, int selectId, MilitaryHistory history, int num, int max )
	{
		m_History = history;

		_TextNm.text  = num.ToString();
		_TextMax.text = max.ToString();

		if( m_BtnList.Count == 0 ){
			CreateDegreePrefab( id );
		}
		else {
			// Rebuilds only when the length differs, so a same-length array with different ids
			// keeps the existing buttons.
			if( id.Length != m_BtnList.Count )
			{
				OnDestroy();
				CreateDegreePrefab( id );
			}
		}

		for( int i = 0; m_BtnList.Count > i; ++i )
		{
			// 表示するだけ
			m_BtnList[i].Select( m_BtnList[i].MyNumber == selectId );
		}

		IsActive( true );
	}

	private void OnDisable()
	{
		// Requires OnDisplay to have run first, since m_History is set there.
		m_History.DegreeUpdate();
	}

	private void CreateDegreePrefab( int[] id )
	{
		for( int i = 0; id.Length > i; ++i )
		{
			GameObject		prefab		= Instantiate( _BtnPrefab ) as GameObject;
			CollectionDegreeBtn comp	= prefab.GetComponent<CollectionDegreeBtn>();
			comp.Init( id[i], GlobalData.GetDegreeImg( id[i] ), gameObject );

			prefab.SetParent( _BtnParentObj );
			m_BtnList.Add( comp );
		}
	}

	private void OnDestroy()
	{
		for( int i = 0; m_BtnList.Count > i; ++i )
		{
			Destroy( m_BtnList[i].gameObject );
			m_BtnList[i] = null;
		}

		m_BtnList.Clear();
	}
}

/*
 * Handles a tap on a text news title: it reads the list index stored in this object's Text, logs
 * it, and passes it to the NewsMng found six parents up.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsTextSlotMng : SceneDataBase
{
	//---------------------------------------------------------------------
	/// <summary>記事クリック</summary>
	public void NewsTitleClick()
	{
		int id = int.Parse(this.GetComponent<Text>().text);
		EventLog.Log("NewsDialogSelectNews", new System.Collections.Generic.Dictionary<string,object> { { "BannerId", id } });
        this.gameObject.GetParent().GetParent().GetParent().GetParent().GetParent().GetParent().GetComponent<NewsMng>().NewsTitleClick(id);
	}
}

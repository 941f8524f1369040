/*
 * Asks the player to confirm spending one unit of an item and reports the outcome as a Status
 * through a callback. The static Show loads the item into the single instance and shows the
 * current count and the count after use. A missing item or a zero count closes at once with Error
 * or NoItems. On confirm, ConsumeItem tells the server, subtracts one locally and closes with
 * Success. Cancel closes with Cancelled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ItemUseDlg : MonoBehaviour
{
	public enum Status
	{
		Cancelled,
		Error,
		NoItems,
		Success
	}

	private static ItemUseDlg s_instance;

	#region Serialized field

	[SerializeField] private GameObject m_mainWindow;
	[SerializeField] private Text m_message;
	[SerializeField] private Image m_icon;
	[SerializeField] private Text m_preAmount;
	[SerializeField] private Text m_postAmount;

	#endregion

	private GlobalData.ItemData m_item;
	private Action<Status> m_callback;
	/// <summary>
	/// When true, the loading overlay is left open after the server call so that the callback can
	/// close it.
	/// </summary>
	private bool m_closeLoadingscreenInCallback;

    private bool m_consumeItem = true;// クエストタッチで進化アイテム使用で破棄されないよう
	
	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else if (s_instance != this)
		{
			Destroy(gameObject);
		}
	}
	 
	/// <summary>
	/// Open dialog to confirm player wants to consume an item to gain advantage.
	/// </summary>
	/// <param name="message">Message to display.</param>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="callback">Callback to execute after we have completed our routine.</param>
	/// <param name="closeLoadingscreenInCallback">If set to <c>true</c> close loadingscreen in callback.</param>
	/// <param name="consumeItem">If set to <c>true</c> consume item.</param>
	public static void Show(string message, ushort itemId, Action<Status> callback, bool closeLoadingscreenInCallback = false, bool consumeItem = true)
	{
		// With no instance, the callback is never called.
		if (s_instance == null)
		{
			return;
		}

		s_instance.m_item = GlobalData.GetItemData(itemId);
		s_instance.m_callback = callback;
		s_instance.m_closeLoadingscreenInCallback = closeLoadingscreenInCallback;
        s_instance.m_consumeItem = consumeItem;
        s_instance.Show(message);
	}
	
	private void Show(string message)
	{
		if (m_item == null)
		{
			Close(Status.Error);
		}
		else if (m_item.num == 0)
		{
			Close(Status.NoItems);
		}
		else
		{
			m_message.text = message;
			m_icon.sprite = GlobalData.GetItemIconSprite(m_item.item_id, false);
			m_preAmount.text = m_item.num.ToString();
			// Only reached when num is at least 1, so the "after" count is num - 1 (3 shows as 3 →
			// 2).
			m_postAmount.text = (m_item.num - 1).ToString();
			m_mainWindow.SetActive(true);
		}
	}

	private void Close(Status status)
	{
		if (m_callback != null)
		{
			// The callback runs before the fields are reset, while the window is still active.
			m_callback(status);
		}

		m_item = null;
		m_callback = null;
		m_message.text = string.Empty;
		m_icon.sprite = null;
		m_preAmount.text = string.Empty;
		m_postAmount.text = string.Empty;
		m_closeLoadingscreenInCallback = false;
		m_mainWindow.SetActive(false);
	}

	private IEnumerator ConsumeItem()
	{
        if(m_consumeItem)
        {
            LoadWaitDlgManager.LoadStart(true, 0.5f);
            IEnumerator func = ServerData.ItemUse(m_item.item_id);
            // After the call, func.Current holds the last value the server routine yielded, which
            // is checked against the exercise status below.
            yield return func;
            if (!m_closeLoadingscreenInCallback)
            {
                LoadWaitDlgManager.LoadEnd();
            }
            //進化アイテムが使用失敗したらゲームを戻す
            if (m_item.item_id == (ushort)GlobalData.Item_ID.EXERCISES_STAMINA_TICKET && 
                func.Current is ExercisesData.ServerStatuses &&
                (ExercisesData.ServerStatuses)func.Current != ExercisesData.ServerStatuses.Success)
            {
                // Here Close is skipped, so no status reaches the callback and the item count is
                // left unchanged.
                ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.Normal);
                yield break;
            }
            GlobalData.UseItem(m_item.item_id, 1);
        }
        // When consumeItem is false, no server call is made and nothing is subtracted, but Success
        // is still reported.
        Close(Status.Success);
    }

	public void OnCancel()
	{
		Close(Status.Cancelled);
	}

	public void OnConfirm()
	{
		StartCoroutine(ConsumeItem());
	}
}

/*
 * Shows a confirm/cancel message and runs at most one of two caller-supplied actions before hiding
 * itself. Show stores the actions, sets the text and activates the object. OnConfirm or OnCancel
 * runs its action, then Close clears both actions so a later Show never reuses old callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnhancementCharWarningDlg : MonoBehaviour
{
  #region serialized fields
  [SerializeField] Text m_text;
  #endregion

  #region properties
  public bool IsOpen { get { return gameObject.activeSelf; } }
  #endregion

  #region public methods
  public void Show(string message, Action confirmCallback, Action cancelCallback = null)
  {
    m_confirmCallback = confirmCallback;
    m_cancelCallback = cancelCallback;

    m_text.text = message;

    gameObject.SetActive(true);
  }

  public void OnConfirm()
  {
    if (m_confirmCallback != null)
    {
      m_confirmCallback();
    }
    Close();
  }

  public void OnCancel()
  {
    if (m_cancelCallback != null)
    {
      m_cancelCallback();
    }
    Close();
  }

  #endregion

  #region private methods
  void Close()
  {
    m_confirmCallback = null;
    m_cancelCallback = null;

    gameObject.SetActive(false);
  }
  #endregion

  #region private members
  Action m_confirmCallback;
  Action m_cancelCallback;
  #endregion
}

/*
 * Drives the debug menu: opening it shows the menu with the info page, and each Open method turns
 * on one of the info, value and config windows while hiding the other two.
 */
using UnityEngine;

namespace Battle.Script.DebugGame
{
    /// <summary>
    /// デバッグメニュー
    /// </summary>
    public class BattleDebugMenu : MonoBehaviour
    {
        //ウィンドウ群
        public GameObject _MenuWindow;
        public GameObject _InfoWindow;
        public GameObject _ValueWindow;
        public GameObject _ConfigWindow;

        //ボタン
        public GameObject _OpenBtn;
   
        void Awake()
        {

        }

        public void OpenDebugMenu()
        {
            //メニューを開く 情報画面が出る
            _MenuWindow.SetActive(true);
            // Resets to the info page on every open, whichever page was showing before.
            OpenInfoWindow();
        }

        /// <summary>
        /// Hides only the menu root; the pages keep their active states until the next open resets
        /// them.
        /// </summary>
        public void CloseDebugMenu()
        {
            //メニューを閉じる
            _MenuWindow.SetActive(false);
        }
        public void OpenInfoWindow()
        {
            _InfoWindow.SetActive(true);
            _ValueWindow.SetActive(false);
            _ConfigWindow.SetActive(false);
        }

        public void OpenValueWindow()
        {
            _InfoWindow.SetActive(false);
            _ValueWindow.SetActive(true);
            _ConfigWindow.SetActive(false);
        }

        public void OpenConfigWindow()
        {
            _InfoWindow.SetActive(false);
            _ValueWindow.SetActive(false);
            _ConfigWindow.SetActive(true);
        }

    } //class BattleDebugMenu
}

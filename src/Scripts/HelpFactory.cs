/*
 * Provides an abstract base for UI buttons and a factory that creates help-screen buttons from
 * prefabs. BtnBase holds a reactive "pushed" flag that others can watch, and it switches a
 * selection cover and sprite on and off. HelpBtnFactory registers a static instance in Awake, and
 * its static Create methods read the prefabs through that instance. Because of this, the factory's
 * Awake must run before any Create call, or m_Instance is still null. Each Create method
 * instantiates a prefab, fetches the button component and hands it the data before returning it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace HELP
{
    /// <summary>
    /// ボタン基底クラス
    /// </summary>
    public abstract class BtnBase : MonoBehaviour
    {
        [SerializeField]
        protected Button        m_iBtn          = null;
        [SerializeField]
        protected Text          m_iBtnText      = null;

        [SerializeField]
        protected Image         m_iSelectCover     = null;

        [SerializeField]
        protected Image         m_iSelectImage  = null;
        [SerializeField]
        protected Sprite        m_iSelectSprite = null;
        [SerializeField]
        protected Sprite        m_iNormalSprite = null;

        protected abstract void OnClick();

        /// <summary>
        /// Other code observes this through IsPush. With UniRx, assigning the value it already
        /// holds does not notify subscribers again.
        /// </summary>
        protected ReactiveProperty<bool> m_IsPush = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> IsPush { get { return m_IsPush; } }
        public void SetIsPush(bool Is)
        {
            m_IsPush.Value = Is;
        }

        /// <summary>
        /// 外部から表示非表示を操作する
        /// </summary>
        public void IsActive(bool Is)
        {
            gameObject.SetActive(Is);
        }

        /// <summary>
        /// 選択状態にする
        /// </summary>
        public void IsSelect(bool Is)
        {
            // Each visual is optional and checked on its own, so a button may have only a cover,
            // only a sprite swap, or both.
            if(m_iSelectCover != null)
            {
                m_iSelectCover.gameObject.SetActive(Is);
            }

            // The sprite swap needs all three references; if any one is missing, only the cover
            // (if present) reflects the selection.
            if (m_iSelectImage != null && m_iSelectSprite != null && m_iNormalSprite != null)
            {
                m_iSelectImage.sprite = Is ? m_iSelectSprite : m_iNormalSprite;
            }
        }
    }

    /// <summary>
    /// helpボタン生成クラス
    /// </summary>
    public class HelpBtnFactory : MonoBehaviour
    {
        static HelpBtnFactory m_Instance = null;

        [SerializeField]
        private GameObject      m_iPrefab_HelpCategoryBtn = null;
        [SerializeField]
        private GameObject      m_iPrefab_TitleBtn = null;
        

        private void Awake()
        {
            if (m_Instance == null)
            {
                m_Instance = this;
            }
            else
            {
                Destroy(m_Instance);
            }
        }

        /// <summary>
        /// ヘルプカテゴリーボタン生成
        /// </summary>
        public static HelpCategoryBtn CreateHelpCategoryBtn(HelpData.CategoryData data)
        {
            // Relies on the registered instance's prefab. The new object has no parent, so the
            // caller must place it in the hierarchy. If the prefab lacks a HelpCategoryBtn,
            // GetComponent returns null and the SetData call below throws.
            var btnObj = GameObject.Instantiate(m_Instance.m_iPrefab_HelpCategoryBtn) as GameObject;
            var btn = btnObj.GetComponent<HelpCategoryBtn>();
            //-データセット
            btn.SetData(data);

            return btn;
        }

        /// <summary>
        /// ヘルプコンテントボタン生成
        /// </summary>
        public static HelpContentBtn CreateHelpContentBtn(HelpData.TitleContentData data)
        {
            // Same flow as the category button, using the title prefab and a HelpContentBtn
            // component.
            var btnObj = GameObject.Instantiate(m_Instance.m_iPrefab_TitleBtn) as GameObject;
            var btn = btnObj.GetComponent<HelpContentBtn>();
            //-データセット
            btn.SetData(data);

            return btn;
        }
    }
}

/*
 * Shows the current and maximum wave numbers in two text fields and offers them through a single
 * shared instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle.Script.Skills;

namespace Battle.Script.UIs.Waves
{
    public class WaveManager : MonoBehaviour
    {
        private static WaveManager _Instance = null;
        #region Singleton
        [SerializeField] private Text _NumText;

        [SerializeField] private Text _MaxText;

        public static WaveManager Instance()
        {
            return _Instance;
        }
        /// <summary>
        /// Registration happens in Start rather than Awake, so Instance() returns null until the
        /// first manager's Start has run. A later duplicate destroys only its own component.
        /// </summary>
        private void Start()
        {
            if (_Instance == null)
            { 
                _Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }
        private void OnDestroy()
        {
            if (_Instance == this)
            {
                _Instance = null;
            }
        }
        public void SetNum(int num)
        {
            _NumText.text = num.ToString();
        }
        public void SetMax(int max)
        {
            _MaxText.text = max.ToString();
        }
        #endregion

    }
}

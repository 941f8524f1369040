/*
 * Shows one mission log entry. It maps the mission type to a Japanese label, fills in the text,
 * fires the Animator's "Show" trigger and yields for the first clip's length, so a caller waiting
 * on Show sees the entry finish before moving on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class MissionLog : MonoBehaviour
{
    /// <summary>
    /// ミッションタイプ表示
    /// </summary>
    [SerializeField]
    Text m_type;

    /// <summary>
    /// ミッション情報表示
    /// </summary>
    [SerializeField]
    Text m_info;

    /// <summary>
    /// アニメーションコンポーネント
    /// </summary>
    Animator m_anim;

    void Awake()
    {
        m_anim = GetComponent<Animator>();
    }

    /// <summary>
    /// ログ表示
    /// </summary>
    public IEnumerator Show(MissionLogMng.MissionLogData data)
    {
        // 文字列設定
        switch(data.type)
        {
        case ServerData.MISSION_TYPE.DAILY:
            m_type.text = "デイリー";
            break;

        case ServerData.MISSION_TYPE.WEEKLY:
            m_type.text = "ウィークリー";
            break;

        case ServerData.MISSION_TYPE.MONTHLY:
            m_type.text = "マンスリー";
            break;

        case ServerData.MISSION_TYPE.NORMAL:
            m_type.text = "エクストラ";
            break;

        case ServerData.MISSION_TYPE.SPECIAL:
            m_type.text = "イベント";
            break;

        // Any type outside these cases keeps whatever label the previous entry set.
        case ServerData.MISSION_TYPE.NONE:
            m_type.text = string.Empty;
            break;
        }
        m_info.text = data.info;

        // 演出開始
        if (m_anim.runtimeAnimatorController.animationClips != null && m_anim.runtimeAnimatorController.animationClips.Length > 0)
        {
            // The wait uses the first clip's length, whichever state the trigger enters; with no
            // clips nothing plays and Show returns at once.
            m_anim.SetTrigger("Show");

            // 演出の最後まで待つ
            yield return new WaitForSeconds(m_anim.runtimeAnimatorController.animationClips[0].length);
        }
    }
}

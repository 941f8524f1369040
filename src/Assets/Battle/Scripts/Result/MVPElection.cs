/*
 * Stores two unit numbers for the battle result. The boss-break number keeps the first nonzero
 * value it is given. The last-attack number is overwritten on each call.
 */
using UnityEngine;
using Battle.Script.Process;
using Battle.Script.Quest;
using Battle.Script.Units;
namespace Battle.Script.Result {
public class MvpElection : MonoBehaviour{
    private ulong m_BossBreak_No = 0;
    private ulong m_LastAttack_No = 0;
    public ulong BossBreakNo() { return m_BossBreak_No; }
    public void SetBossBreakNo(ulong no) {
        if (m_BossBreak_No == 0)
        {
            m_BossBreak_No = no;
        }
    }
    public ulong SetLastAttackNo() { return m_LastAttack_No; }
    public void SetLastAttackNo(ulong no) {
        m_LastAttack_No = no;
    }
}
}

/*
 * Keeps the turn-order lane as a list of LaneChara entries. The list is sorted so lower turn_count
 * comes first and, within the same count, higher speed × correct comes first. The entry at index 0
 * acts next: LaneUpdate gives it one more turn and re-sorts. SetNextTurn moves a unit to one turn
 * after the first other unit. Subscribers to UpdateSubJect hear of changes only through OnNext,
 * which LaneUpdate calls but AddUnit, RemoveUnit and ChangeCorrect do not.
 */
using Battle.Script.Units;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Script.UIs.ActiveLanes
{
    public class ActiveLaneModel
    {
        private const int LANE_MAX_NUM = 10;
        private const float LANE_SCALE_SIZE = 100f;
        private const ushort SPEED_GAUGE_MAX = 100;

        private List<LaneChara> m_LaneCharaList = new List<LaneChara>();
        private UniRx.Subject<int> m_UpdateSubject = new UniRx.Subject<int>();
        private UniRx.Subject<int> m_DeleteSubject = new UniRx.Subject<int>();
        private UniRx.Subject<int> m_LaneAnimationEnd = new UniRx.Subject<int>();

        public List<LaneChara> LaneCharaList { get { return m_LaneCharaList; } }

        /// <summary>
        /// Throws if the lane is empty.
        /// </summary>
        public UnitCore GetFirstUnit { get { return m_LaneCharaList[0].unit; } }

        /// <summary>
        /// 更新通知
        /// </summary>
        public UniRx.Subject<int> UpdateSubJect { get { return m_UpdateSubject; } }

        /// <summary>
        /// 削除通知
        /// </summary>
        public UniRx.Subject<int> DeleteSubJect { get { return m_DeleteSubject; } }

        /// <summary>
        /// レーンアニメーション終了通知
        /// </summary>
        public UniRx.Subject<int> LaneAnimationEnd { get { return m_LaneAnimationEnd; } }

        /// <summary>
        /// Assumes at least one entry. The head's gauge is zeroed and its turn_count raised, so
        /// after sorting it moves behind every unit still on the lower count.
        /// </summary>
        public void LaneUpdate()
        {
            // ゲージリセット＆カウント
            m_LaneCharaList[0].speed_gauge = 0;
            m_LaneCharaList[0].Add();

            SpeedSort();
            OnNext();
        }

        /// <summary>
        /// Does not check for duplicates by MyNumber. The gauge starts at speed and the multiplier
        /// at 1.0; the list is re-sorted, but no update is published.
        /// </summary>
        public void AddUnit(UnitCore unit, int speed, bool isAlly)
        {
            LaneChara item = new LaneChara();
            item.unit = unit;
            item.speed = speed;
            item.correct = 1.0f;
            item.speed_gauge = speed;
            item.is_Ally = isAlly;
            item.turn_count = 0;

            m_LaneCharaList.Add(item);

            SpeedSort();
        }

        /// <summary>
        /// Matched by MyNumber; a unit not in the lane is ignored.
        /// </summary>
        public void RemoveUnit(UnitCore unit)
        {
            int index = GetLaneCharaIndex(unit);
            if (index >= 0)
            {
                m_LaneCharaList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Stores the multiplier without re-sorting, so it takes effect at the next SpeedSort.
        /// Returns false when the unit has no entry.
        /// </summary>
        public bool ChangeCorrect(UnitCore unit, float correct)
        {
            LaneChara item;
            if (!GetLaneChara(unit, out item))
            {
                return false;
            }

            item.correct = correct;
            return true;
        }

        public void SetNextTurn(UnitCore unit)
        {
            LaneChara item;
            if (!GetLaneChara(unit, out item))
            {
                return;
            }

            // The unit gets one more turn than the first other unit in lane order. If that entry
            // has turn_count 2, the unit gets 3. With no other unit the count is unchanged.
            for (int i = 0; i < m_LaneCharaList.Count; i++)
            {
                if (m_LaneCharaList[i].unit.MyNumber != unit.MyNumber)
                {
                    item.turn_count = m_LaneCharaList[i].turn_count + 1;
                    break;
                }
            }

            SpeedSort();
        }

        /// <summary>
        /// リストをサーチしてUnitに合致するインデックスを返す
        /// </summary>
        /// <returns>インデックス</returns>
        private int GetLaneCharaIndex(UnitCore unit)
        {
            for (int i = 0; i < m_LaneCharaList.Count; i++)
            {
                if (m_LaneCharaList[i].unit.MyNumber == unit.MyNumber)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// リストをサーチしてUnitに合致するアイテムを取得する
        /// </summary>
        private bool GetLaneChara(UnitCore unit, out LaneChara item)
        {
            int index = GetLaneCharaIndex(unit);
            // item is null exactly when the method returns false.
            return null != (item = (index < 0) ? null : m_LaneCharaList[index]);
        }

        /// <summary>
        /// 破棄する。
        /// </summary>
        public void Clear()
        {
            m_LaneCharaList.Clear();
        }

        /// <summary>
        /// 購読者に値を配信する。
        /// </summary>
        public void OnNext()
        {
            // The value 0 carries no data and serves only as a signal.
            UpdateSubJect.OnNext(0);
        }

        /// <summary>
        /// 速度優先度で並び変える
        /// </summary>
        public void SpeedSort()
        {
            // While effective speeds differ by less than 100000, the turn_count difference times
            // 100000 decides first. Within the same count, speed × correct (truncated) decides,
            // highest first: 50×1.2=60 against 55×1.0=55 gives 55−60=−5, so the first goes ahead.
            // Exact ties put the lower MyNumber first.
            m_LaneCharaList.Sort((a, b) =>
            {
                int t0 = (a.turn_count - b.turn_count) * 100000;
                int t1 = (int)(b.speed * b.correct) - (int)(a.speed * a.correct);
                int t2 = t0 + t1;
                return (t2 != 0) ? t2 : ((t0 + a.unit.MyNumber - b.unit.MyNumber));
            });
        }

        /// <summary>
        /// レーン内のターンを0で統一する
        /// </summary>
        public void TurnClear()
        {
            // Does not re-sort; callers need SpeedSort for the order to reflect the reset.
            for (int i = 0; i < m_LaneCharaList.Count; i++)
            {
                m_LaneCharaList[i].turn_count = 0;
            }
        }

        /// <summary>
        /// レーン用キャラクター
        /// </summary>
        public class LaneChara
        {
            public bool is_Ally;
            public UnitCore unit;
            public int speed;
            /// <summary>
            /// Speed multiplier used only in sorting; ActiveLaneController sets it from the SPEED
            /// buff total.
            /// </summary>
            public float correct;
            /// <summary>
            /// Starts at speed in AddUnit; LaneUpdate zeroes it for the head.
            /// </summary>
            public int speed_gauge;
            public int turn_count;

            public void Add()
            {
                turn_count++;
            }
        }
    }
}

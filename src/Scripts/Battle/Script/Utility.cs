/*
 * Holds shared battle helpers: quadratic Bezier interpolation, a rarity-based scale factor,
 * conversion of a layer mask to a layer index, facing rotations by side, and smoothing a mesh by
 * averaging the normals of vertices at the same position. All members are static and keep no state
 * between calls.
 */
using UnityEngine;

namespace Battle.Script
{
    /// <summary>
    /// 便利な関数
    /// </summary>
    public class Utility
    {
        /// <summary>一フレーム</summary>
        public const float ONE_FRAME = 0.0167f;

        /// <summary>
        /// ２次ベジェ曲線
        /// </summary>
        /// <param name="pt1">始点</param>
        /// <param name="pt2">終点</param>
        /// <param name="ctrlPt">制御点</param>
        /// <param name="t">時間</param>
        public static Vector3 BezierCurve(Vector3 pt1, Vector3 pt2, Vector3 ctrlPt, float t)
        {
            // Only values above 1 are clamped; a t below 0 is passed through and extrapolates past
            // pt1.
            if (t > 1.0f)
            {
                t = 1.0f;
            }

            Vector3 result = new Vector3();
            // 2次Bezier曲線
            float u = 1.0f - t;
            // B(t) = u²·pt1 + 2ut·ctrlPt + t²·pt2; at t = 0.5 the weights are 0.25, 0.5 and 0.25,
            // so the curve bends toward the control point without reaching it.
            result.x = u * u * pt1.x + 2 * u * t * ctrlPt.x + t * t * pt2.x;
            result.y = u * u * pt1.y + 2 * u * t * ctrlPt.y + t * t * pt2.y;
            result.z = u * u * pt1.z + 2 * u * t * ctrlPt.z + t * t * pt2.z;

            return (result);
        }

        /// <summary>
        /// レア度からレアリティ修正
        /// </summary>
        /// <param name="rare">レア度</param>
        public static float RareScaleCor(byte rare)
        {
            // Rarity 3 is the neutral point and each step changes scale by 5%: rare 3 gives 1.0,
            // rare 5 gives 1.1, rare 1 gives 0.9.
            float rrare = (rare - 3);
            float offzoom = 0.05f;
            float coef = 1.0f + (rrare * offzoom);
            return coef;
        }

        /// <summary>
        /// レイヤーマスクの値をレイヤー番号へ変換する
        /// </summary>
        /// <param name="layers">レイヤーマスク</param>
        public static int Layermask_to_Layer(GameManager.LAYER layers)
        {
            int ret = 0;
            int work = (int)layers;

            // Counts shifts until the value reaches zero, which finds the highest set bit: mask
            // 256 (bit 8) needs 9 shifts and returns 8. A mask with several bits gives the highest
            // one, and 0 gives -1.
            while (work > 0)
            {
                work = (work >> 1);
                ret++;
            }

            return (ret - 1);
        }

        /// <summary>
        /// キャラの方向を取得する
        /// </summary>
        /// <param name="side">キャラの味方、敵の情報</param>
        public static Vector3 GetRot(Units.SIDE side, bool IsHeiki)
        {
            // Allies face -90° about Y and every other side faces +90°, so the two sides turn
            // toward each other.
            if( side == Units.SIDE.ALLY )
            {
                return new Vector3( 0, -90, 0);
            }
            else
            {
                return new Vector3( 0, 90, 0 );
            }
        }

        /// <summary>
        /// キャラの方向を取得する
        /// </summary>
        /// <param name="side">キャラの味方、敵の情報</param>
        public static Vector3 GetRot(Units.SIDE side)
        {
            if (side == Units.SIDE.ALLY)
            {
                return new Vector3(0, -90, 0);
            }
            else
            {
                return new Vector3(0, 90, 0);
            }
        }
        /// <summary>
        /// キャラの方向を取得する
        /// </summary>
        public static Vector3 GetRotVictory()
        {
            return new Vector3(0, 90, 0);
        }
        /// <summary>
        /// 法線数平均化
        /// </summary>
        /// <param name="mesh">平均化したいメッシュ</param>
        public static void MeshNormalAverage(Mesh mesh)
        {
            // Groups vertex indices by position. Dictionary keys use exact Vector3 equality, so
            // vertices merge only when their coordinates match exactly.
            System.Collections.Generic.Dictionary<Vector3, System.Collections.Generic.List<int>> hash = new System.Collections.Generic.Dictionary<Vector3, System.Collections.Generic.List<int>>();
            for (int i = 0; i < mesh.vertexCount; ++i)
            {
                if (!hash.ContainsKey(mesh.vertices[i]))
                {
                    hash.Add(mesh.vertices[i], new System.Collections.Generic.List<int>());
                }
                hash[mesh.vertices[i]].Add(i);
            }
            Vector3[] normals = mesh.normals;

            foreach (System.Collections.Generic.KeyValuePair<Vector3, System.Collections.Generic.List<int>> kvp in hash)
            {
                // 平均する
                Vector3 normal = Vector3.zero;
                foreach (int i in kvp.Value)
                {
                    normal += mesh.normals[i];

                }
                // The summed normals are divided by the count but not normalized. For example,
                // (1,0,0) and (0,1,0) average to (0.5,0.5,0), which has a length of about 0.707.
                normal /= kvp.Value.Count;

                // 各頂点に設定する
                foreach (int i in kvp.Value)
                {
                    normals[i] = normal;
                }
            }
            // 法線を設定する
            mesh.normals = normals;
        }

    };
}

using UnityEngine;

namespace Battle.Script
{
    /// <summary>
    /// バトルのログ出力
    /// </summary>
    public static class BattleLog
    {
        /// <summary>
        /// 警告を出力する
        /// </summary>
        /// <param name="message">内容</param>
        public static void Warning(string message)
        {
            Debug.LogWarning("[Battle] " + message);
        }

        /// <summary>
        /// エラーを出力する
        /// </summary>
        /// <param name="message">内容</param>
        /// <param name="exception">原因の例外</param>
        public static void Error(string message, System.Exception exception)
        {
            Debug.LogError("[Battle] " + message + "\n" + exception);
        }
    }
}

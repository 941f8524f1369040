namespace Battle.Script.Effects
{
	/// <summary>
	/// プールに戻せるエフェクト (EffectManager.RaiseEffect が再生後に EndProcess を呼ぶ)
	/// </summary>
	public interface IEffectPool
	{
		/// <summary>
		/// 再生が終わったエフェクトをプールへ戻す
		/// </summary>
		void EndProcess();
	}
}

using UnityEngine;

/// <summary>
/// 各メインのベースとなるクラス
/// </summary>
public class BaseMain : SceneMainBase 
{
	protected delegate void Updater();

	/// <summary>
	/// 状態管理用クラス
	/// </summary>
	protected class STATESTR
	{
		public byte			state;
		public Updater		updater;
	}
	private STATESTR m_State;

	/// <summary>
	/// アクティブになった時に処理する内容
	/// </summary>
	public virtual void Active()
	{
	}

	/// <summary>
	/// 非アクティブになった時に処理する内容
	/// </summary>
	public virtual void NonActive()
	{
	}

	/// <summary>
	/// ステートの名前を取得
	/// </summary>
	/// <returns></returns>
	protected virtual string GetStateName(byte state)
	{
		// The default ignores state and returns the class name.
		return this.GetType().Name;
	}

	/// <summary>
	/// ステートを設定
	/// </summary>
	/// <param name="s"></param>
	protected void SetState(Updater updater,uint state)
	{
		// Ignored until Awake has created m_State.
		if (m_State == null) {
			return;
		}
		m_State.updater = updater;
		// The state is truncated to a byte, so 256 is stored as 0 and 300 as 44.
		m_State.state = (byte)state;
	}

	/// <summary>
	/// ステートを取得
	/// </summary>
	/// <returns></returns>
	protected uint GetState()
	{
		if (m_State == null) {
			// Returned before Awake. A stored state of 255 returns the same value.
			return 0xFF;
		}

		return m_State.state;
	}

	/// <summary>
	/// ステートをクリア
	/// </summary>
	protected void Clear()
	{
		if (m_State == null) {
			return;
		}

		m_State.updater = null;
		m_State.state = 0;
	}

	/// <summary>
	/// 更新関数を取得する
	/// </summary>
	/// <returns>実行中の更新処理関数</returns>
	protected Updater GetUpdater
	{
		get {
			return (m_State != null) ? m_State.updater : null;
		}
	}

	/// <summary>
	/// 継承先で処理を呼ぶ場合は、base.Awake()で呼び出しておく
	/// </summary>
	void Awake()
	{
		base.Awake();

		// Until this line runs, SetState and Clear do nothing and GetUpdater returns null.
		m_State = new STATESTR();
	}

}

/*
 * Holds per-object bit flags and timing for ADVEffect: CLOSE marks an object for removal once its
 * effect ends, TRANSITION marks a running rule-texture transition, and TimeStart and TimeEffect
 * give Update its progress.
 */
using UnityEngine;

/* 
 * エフェクトの処理に使う値。
 * 四角い丸、転換、拡大、縮小、リールなど。
 * 
 */
public class ADVEffectStates : MonoBehaviour
{
	// ステイトごとに判定を持つ値
	public enum EffectState{
		CLOSE	= 1<<0,
		TRANSITION	= 1<<1,
	};

	private byte m_effectState;
	// 時間に関わる情報
	private float m_timeStart = -1.0f;	// スタートタイム
	private float m_timeEffect = -1.0f;	// 指定時間
	

	public void SetEffectState( ADVEffectStates.EffectState state, bool on )
	{
		if (on == true)
		{
			m_effectState |= (byte)state;
		}
		else
		{
			// The complement is cast to byte so only that bit is cleared; e.g. clearing TRANSITION
			// (2) ANDs the flags with 0xFD.
			m_effectState &= (byte)~state;
		}
	}

	public bool IsEffectState( ADVEffectStates.EffectState state )
	{
		return ( ( m_effectState & ( byte )state ) == 0 ) ? false : true;
	}

	// アニメーションの開始時間
	public float TimeStart
	{
		get
		{
			return m_timeStart;
		}
		set
		{
			m_timeStart = value;
		}
	}
	// アニメーションに掛かる時間
	public float TimeEffect
	{
		get
		{
			return m_timeEffect;
		}
		set
		{
			m_timeEffect = value;
		}
	}
}

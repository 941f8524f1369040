/*
 * Holds one hex effect object fetched from EffectManager; Initialize must run before SetActive or
 * SetPos, which both use that object.
 */
using UnityEngine;

namespace Battle.Script.Effects
{
	public class PlayableEffect : MonoBehaviour
	{
		GameObject m_PlayableEffect;

		public void Initialize()
		{
			m_PlayableEffect = EffectManager.Instance().GetEffect(EFFECT_TYPE.HEX_EFFECT);
			m_PlayableEffect.gameObject.transform.Rotate(new Vector3(0, 90, 0));
			SetActive(false);
		}

		public void SetActive(bool Is)
		{
			m_PlayableEffect.SetActive(Is);
		}

		public void SetPos(Vector3 pos) 
		{
			// The height is always forced to -5, whatever y the caller passes.
			pos.y = -5;
			m_PlayableEffect.transform.position = pos;
		}
	}
}

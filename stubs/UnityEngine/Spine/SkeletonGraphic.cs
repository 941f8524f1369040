// Stand-in for Spine.Unity.SkeletonGraphic: a Spine skeleton drawn as UI. It keeps the skin and the
// animations that were set, and advances them in Update by the game time times its timeScale.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	public class SkeletonGraphic : MaskableGraphic
	{
		public string initialSkinName;
		public float timeScale = 1f;

		[NonSerialized] SkeletonInstance m_Instance;

		SkeletonInstance Instance { get { Initialize(false); return m_Instance; } }

		public Spine.AnimationState AnimationState { get { return Instance.State; } }
		public Skeleton Skeleton { get { return Instance.Skeleton; } }

		public void Initialize(bool overwrite)
		{
			if (m_Instance == null) m_Instance = new SkeletonInstance();
			m_Instance.Initialize(overwrite, initialSkinName);
		}

		void Update()
		{
			AnimationState.Update(Time.deltaTime * timeScale);
		}
	}
}

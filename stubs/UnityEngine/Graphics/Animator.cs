// Stand-in for UnityEngine.Animator and what it hands out (AnimatorStateInfo, AnimatorClipInfo, AnimatorControllerParameter).
// No controller graph is loaded, so the stand-in's controller works as the game's are built: it starts in the state "Default",
// a trigger leads to the state named like it (without a "Trg" ending), and Play enters the state named. The time in the
// current state grows with game time (times speed) while the animator is enabled on an active object, so normalizedTime
// reaches 1 after the state's clip length. Deactivating its object takes it back to "Default", as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9,
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		readonly string m_Name;
		readonly float m_NormalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
		}

		public int fullPathHash { get { return Animator.StringToHash(Animator.BaseLayer + m_Name); } }
		public float normalizedTime { get { return m_NormalizedTime; } }

		// The state's name, alone or with its layer ("Base Layer.Open").
		public bool IsName(string name)
		{
			return string.Equals(name, m_Name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(name, Animator.BaseLayer + m_Name, StringComparison.OrdinalIgnoreCase);
		}
	}

	public struct AnimatorClipInfo
	{
		readonly AnimationClip m_Clip;
		internal AnimatorClipInfo(AnimationClip clip) { m_Clip = clip; }
		public AnimationClip clip { get { return m_Clip; } }
	}

	public class Animator : Behaviour
	{
		internal const string BaseLayer = "Base Layer.";
		const string k_DefaultState = "Default";

		[SerializeField] RuntimeAnimatorController m_Controller;

		string m_State = k_DefaultState;
		float m_StateTime;			// seconds of animation played in the current state
		float m_LastTime;			// game time when m_StateTime was last brought up to date
		bool m_Running;				// m_LastTime has been set
		float m_Speed = 1f;

		// triggers set and not yet taken; one is taken by the animator's next step, in a later frame
		readonly List<string> m_Triggers = new List<string>();
		int m_TriggerFrame;
		float m_TriggerTime;

		readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		public float speed
		{
			get { return m_Speed; }
			set { Sync(); m_Speed = value; }
		}

		// The parameters the controller has: here, those the code has set.
		public AnimatorControllerParameter[] parameters { get { return m_Parameters.ToArray(); } }

		// CRC-32 of the name, as Unity hashes state and parameter names.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(string name)
		{
			Sync();
			SetValue(name, AnimatorControllerParameterType.Trigger, true);
			if (m_Triggers.Contains(name)) return;
			if (m_Triggers.Count == 0)
			{
				m_TriggerFrame = Time.frameCount;
				m_TriggerTime = Time.time;
			}
			m_Triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			Sync();
			SetValue(name, AnimatorControllerParameterType.Trigger, false);
			m_Triggers.Remove(name);
		}

		public void SetBool(string name, bool value) { SetValue(name, AnimatorControllerParameterType.Bool, value); }
		public void SetInteger(string name, int value) { SetValue(name, AnimatorControllerParameterType.Int, value); }

		// Enters the state at once, from its start.
		public void Play(string stateName, int layer)
		{
			Sync();
			m_State = stateName.StartsWith(BaseLayer) ? stateName.Substring(BaseLayer.Length) : stateName;
			m_StateTime = 0f;
		}

		// its object was deactivated: back to the default state, from its start
		internal void ResetState()
		{
			m_State = k_DefaultState;
			m_StateTime = 0f;
			m_Running = false;
			m_Triggers.Clear();
		}

		// Steps the animation by deltaTime seconds (times speed), on top of the game-time steps.
		public void Update(float deltaTime)
		{
			Sync();
			if (!TakeTrigger(Time.time)) m_StateTime += deltaTime * m_Speed;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			return new AnimatorStateInfo(m_State, m_StateTime / ClipFor(m_State).length);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			Sync();
			return new AnimatorClipInfo[] { new AnimatorClipInfo(ClipFor(m_State)) };
		}

		void SetValue(string name, AnimatorControllerParameterType type, object value)
		{
			if (!m_Values.ContainsKey(name)) m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
			m_Values[name] = value;
		}

		// Brings the state up to the current game time.
		void Sync()
		{
			float now = Time.time;
			if (m_Running && isActiveAndEnabled && !TakeTrigger(now))
			{
				m_StateTime += (now - m_LastTime) * m_Speed;
			}
			m_LastTime = now;
			m_Running = true;
		}

		// The first waiting trigger, set in an earlier frame, moves the animator to its state; its time there counts from
		// the frame the trigger was set in.
		bool TakeTrigger(float now)
		{
			if (m_Triggers.Count == 0 || Time.frameCount <= m_TriggerFrame) return false;
			string trigger = m_Triggers[0];
			m_Triggers.RemoveAt(0);
			m_Values[trigger] = false;
			m_State = StateOf(trigger);
			m_StateTime = (now - m_TriggerTime) * m_Speed;
			m_TriggerFrame = Time.frameCount;
			m_TriggerTime = now;
			return true;
		}

		static string StateOf(string trigger)
		{
			foreach (string ending in new[] { "_trg", "Trg", "trg", "Trigger" })
			{
				if (trigger.Length > ending.Length && trigger.EndsWith(ending)) return trigger.Substring(0, trigger.Length - ending.Length);
			}
			return trigger;
		}

		// The controller's clip of that name, else one of the default length.
		AnimationClip ClipFor(string state)
		{
			if (m_Controller != null)
			{
				foreach (AnimationClip clip in m_Controller.animationClips)
				{
					if (clip != null && string.Equals(clip.name, state, StringComparison.OrdinalIgnoreCase)) return clip;
				}
			}
			AnimationClip made = new AnimationClip();
			made.name = state;
			return made;
		}
	}
}

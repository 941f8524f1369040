// Stand-in for UnityEngine.Audio.AudioMixer: keeps the values of its exposed parameters (volumes in dB); no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			m_Values[name] = value;
			return true;
		}

		// False when the parameter has not been given a value.
		public bool GetFloat(string name, out float value)
		{
			return m_Values.TryGetValue(name, out value);
		}
	}
}

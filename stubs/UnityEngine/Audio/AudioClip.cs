// Stand-in for UnityEngine.AudioClip / AudioDataLoadState: a sound as a plain object with a name and a length; the length is
// read from the header of a WAV or Ogg Vorbis file, and a clip without a readable file (a placeholder) lasts one second.
using System;

namespace UnityEngine
{
	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
		Failed = 3,
	}

	public class AudioClip : Object
	{
		const float k_PlaceholderLength = 1f;

		float m_Length = k_PlaceholderLength;
		AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

		// A placeholder for a missing sound.
		public AudioClip() { }

		// A clip made from a sound file (the asset loaders hand the file's bytes here).
		internal AudioClip(string name, byte[] data)
		{
			this.name = name;
			float length;
			if (SoundLength.Read(data, out length)) m_Length = length;
		}

		// Seconds the sound lasts.
		public float length { get { return m_Length; } }
		public AudioDataLoadState loadState { get { return m_LoadState; } }

		// Frees the sound's data; it stays known (its length) but is not playable until loaded again.
		public bool UnloadAudioData()
		{
			m_LoadState = AudioDataLoadState.Unloaded;
			return true;
		}
	}

	// Reads the play length from the header of a WAV or Ogg Vorbis file.
	static class SoundLength
	{
		public static bool Read(byte[] d, out float seconds)
		{
			seconds = 0f;
			if (d == null) return false;
			// WAV: RIFF chunks; "fmt " holds the bytes per second, "data" the sound
			if (d.Length >= 12 && Tag(d, 0, "RIFF") && Tag(d, 8, "WAVE"))
			{
				int byteRate = 0;
				for (int i = 12; i + 8 <= d.Length;)
				{
					int size = BitConverter.ToInt32(d, i + 4);
					if (Tag(d, i, "fmt ") && i + 20 <= d.Length) byteRate = BitConverter.ToInt32(d, i + 16);
					if (Tag(d, i, "data") && byteRate > 0)
					{
						seconds = (float)size / byteRate;
						return true;
					}
					if (size < 0) break;
					i += 8 + size + (size & 1);
				}
				return false;
			}
			// Ogg Vorbis: the sample rate is in the first page's identification header, the sample count in the last page
			if (d.Length >= 28 && Tag(d, 0, "OggS"))
			{
				int packet = 27 + d[26];
				if (packet + 16 > d.Length || d[packet] != 1 || !Tag(d, packet + 1, "vorbis")) return false;
				int rate = BitConverter.ToInt32(d, packet + 12);
				for (int i = d.Length - 14; i >= 0; i--)
				{
					if (!Tag(d, i, "OggS")) continue;
					long samples = BitConverter.ToInt64(d, i + 6);
					if (rate <= 0 || samples < 0) return false;
					seconds = (float)((double)samples / rate);
					return true;
				}
			}
			return false;
		}

		static bool Tag(byte[] d, int at, string tag)
		{
			if (at + tag.Length > d.Length) return false;
			for (int i = 0; i < tag.Length; i++)
			{
				if (d[at + i] != tag[i]) return false;
			}
			return true;
		}
	}
}

// Stand-in for Unity's UnityEngine audio: AudioClip, AudioSource, FFTWindow. Nothing is heard; clips keep their length and
// a playing source advances its time with the player loop's frames (unscaled, times its pitch), loops or stops at the end.
// As in Unity, the audio is updated after LateUpdate: scripts see the state of the end of the frame before.
using System;
using System.Text;

namespace UnityEngine
{
	public enum FFTWindow { Blackman = 4 }

	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		private AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}

		// A WAV file's header: its format chunk gives rate and channels, the data chunk's declared size the number of samples
		// (the samples themselves need not follow: a placeholder is the header alone).
		internal static AudioClip FromWav(byte[] wav, string name)
		{
			if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE") return null;
			int channels = 0, frequency = 0, blockAlign = 0, pos = 12;
			while (pos + 8 <= wav.Length)
			{
				string id = Encoding.ASCII.GetString(wav, pos, 4);
				int size = BitConverter.ToInt32(wav, pos + 4);
				if (id == "fmt " && pos + 20 <= wav.Length)
				{
					channels = BitConverter.ToInt16(wav, pos + 10);
					frequency = BitConverter.ToInt32(wav, pos + 12);
					blockAlign = BitConverter.ToInt16(wav, pos + 20);
				}
				else if (id == "data")
				{
					if (blockAlign <= 0) return null;
					return Create(name, (int)((uint)size / (uint)blockAlign), channels, frequency, false);
				}
				pos += 8 + size + (size & 1);
			}
			return null;
		}
	}

	public class AudioSource : Behaviour
	{
		private AudioClip m_Clip;
		private float m_Time;
		private bool m_Playing, m_Paused;
		private double m_Stamp;
		private float m_OneShotLeft;

		private static double s_Clock; // the player loop's unscaled time at the last audio update

		static AudioSource()
		{
			PlayerLoop.PostLateUpdate += () => s_Clock = Time.unscaledTimeAsDouble;
			PlayerLoop.AfterReset += () => s_Clock = 0.0;
		}

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public AudioClip clip
		{
			get => m_Clip;
			set { Advance(); if (m_Clip == value) return; m_Clip = value; m_Playing = m_Paused = false; m_Time = 0f; }
		}

		public bool isPlaying { get { Advance(); return m_Playing || m_OneShotLeft > 0f; } }

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); if (m_Clip != null) m_Time = Mathf.Clamp(value, 0f, m_Clip.length); }
		}

		public void Play()
		{
			Advance();
			if (m_Clip == null) return;
			if (m_Paused) m_Time = 0f;
			m_Paused = false;
			m_Playing = true;
		}

		public void Stop()
		{
			Advance();
			m_Playing = m_Paused = false;
			m_Time = 0f;
			m_OneShotLeft = 0f;
		}

		public void Pause()
		{
			Advance();
			if (!m_Playing) return;
			m_Playing = false;
			m_Paused = true;
		}

		public void UnPause()
		{
			Advance();
			if (!m_Paused) return;
			m_Paused = false;
			m_Playing = true;
		}

		// one shots play beside the clip without touching its time; the source counts as playing while the longest lasts
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Advance();
			if (clip == null) return;
			float p = Mathf.Abs(pitch);
			if (p > 0f) m_OneShotLeft = Mathf.Max(m_OneShotLeft, clip.length / p);
		}

		// nothing is heard: the spectrum is silence
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			Array.Clear(samples, 0, samples.Length);
		}

		// brings time and state up to the player loop's clock
		private void Advance()
		{
			double now = s_Clock;
			float dt = (float)Math.Max(0.0, now - m_Stamp);
			m_Stamp = now;
			if (dt <= 0f) return;
			if (m_OneShotLeft > 0f) m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - dt);
			if (!m_Playing || m_Clip == null) return;
			float len = m_Clip.length;
			m_Time += dt * Mathf.Abs(pitch);
			if (m_Time < len) return;
			if (loop && len > 0f) m_Time %= len;
			else { m_Playing = false; m_Time = 0f; }
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.Video): written from the callers in src/, not Unity's code.
// No decoding and no output: the player keeps its state, and while playing its frame advances with the
// virtual time (Time.realtimeSinceStartup) at the clip's frame rate; at the end it stops.
using System;

namespace UnityEngine.Video
{
	/// <summary>Placeholder clip (missing media): 300 frames at 30 fps = 10 s unless set.</summary>
	public partial class VideoClip : Object
	{
		public ulong frameCount { get; set; } = 300;
		public double frameRate { get; set; } = 30;
		public double length { get { return frameRate > 0 ? frameCount / frameRate : 0; } }
	}

	public sealed partial class VideoPlayer : Behaviour
	{
		VideoClip m_Clip;
		string m_Url;
		bool m_Playing, m_Paused;
		double m_StartFrame, m_StartTime;
		readonly float[] m_Volume = { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };

		public VideoClip clip { get { return m_Clip; } set { Stop(); m_Clip = value; } }
		public string url { get { return m_Url; } set { Stop(); m_Url = value; } }

		static double Now { get { return Time.realtimeSinceStartupAsDouble; } }
		bool HasMedia { get { return m_Clip != null || !string.IsNullOrEmpty(m_Url); } }
		/// <summary>A URL has no clip to read: it counts as a placeholder clip of 300 frames at 30 fps.</summary>
		public double frameRate { get { return m_Clip != null ? m_Clip.frameRate : HasMedia ? 30 : 0; } }
		public ulong frameCount { get { return m_Clip != null ? m_Clip.frameCount : HasMedia ? 300UL : 0UL; } }
		public double length { get { return frameRate > 0 ? frameCount / frameRate : 0; } }

		/// <summary>The playback position in frames, ending playback when it passes the last frame.</summary>
		double Position()
		{
			if (!m_Playing || m_Paused) return m_StartFrame;
			double pos = m_StartFrame + (Now - m_StartTime) * frameRate;
			if (frameCount == 0) return 0;
			if (pos < frameCount) return pos;
			m_Playing = false;
			m_StartFrame = frameCount - 1;
			return m_StartFrame;
		}

		public bool isPlaying { get { Position(); return m_Playing && !m_Paused; } }
		public bool isPaused { get { Position(); return m_Playing && m_Paused; } }

		public long frame
		{
			get { return HasMedia ? (long)Math.Floor(Position()) : -1; }
			set { Seek(value); }
		}
		public double time
		{
			get { return frameRate > 0 ? Position() / frameRate : 0; }
			set { Seek(value * frameRate); }
		}

		void Seek(double f)
		{
			if (!HasMedia) return;
			Position();
			m_StartFrame = Math.Max(0, Math.Min(f, frameCount > 0 ? frameCount - 1 : 0));
			m_StartTime = Now;
		}

		public void Play()
		{
			if (!HasMedia) return;
			Position();
			if (!m_Playing) m_StartFrame = m_StartFrame >= frameCount - 1 ? 0 : m_StartFrame;
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Now;
		}

		public void Pause()
		{
			if (!HasMedia) return;
			double pos = Position();
			if (!m_Playing) { m_Playing = true; m_StartFrame = pos; }
			if (!m_Paused) { m_StartFrame = pos; m_Paused = true; }
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_StartFrame = 0;
		}

		public void SetDirectAudioVolume(ushort trackIndex, float volume) { if (trackIndex < m_Volume.Length) m_Volume[trackIndex] = Mathf.Clamp01(volume); }
		public float GetDirectAudioVolume(ushort trackIndex) { return trackIndex < m_Volume.Length ? m_Volume[trackIndex] : 0f; }
	}
}

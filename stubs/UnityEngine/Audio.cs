// Stand-in for the Unity engine (UnityEngine): audio. A source plays its clip for the clip's length
// (game time, scaled by pitch); no sound is made and the output data is silence. Written from the game's calls.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float clipLength = 1f;
		public float length { get { return clipLength; } }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;
		public AudioRolloffMode rolloffMode;
		[NonSerialized] float startedAt = -1f;
		[NonSerialized] float pausedAt = -1f;

		public void Play() { startedAt = Time.time; pausedAt = -1f; }
		public void Stop() { startedAt = -1f; pausedAt = -1f; }
		public void Pause() { if (isPlaying) pausedAt = Time.time; }

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get { return startedAt < 0f || clip == null ? 0f : ((pausedAt >= 0f ? pausedAt : Time.time) - startedAt) * Mathf.Abs(pitch) % Mathf.Max(clip.length, 0.0001f); }
			set { if (startedAt >= 0f) startedAt = Time.time - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f); }
		}

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || pausedAt >= 0f || clip == null || !enabled || !gameObject.activeInHierarchy)
					return false;
				return loop || (Time.time - startedAt) * Mathf.Abs(pitch) < clip.length;
			}
		}

		/// <summary>The samples being played: silence.</summary>
		public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}

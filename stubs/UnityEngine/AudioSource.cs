// Stand-in for the Unity engine: AudioSource, a holder that plays nothing; it counts as playing for the clip's length (or while looping).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float vol = 1f;
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool mute;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		bool playing;
		float startTime;

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
		}
	}

	public enum AudioRolloffMode
	{
		Linear = 1
	}
}

// Stand-in for the Unity engine's audio types: AudioSource and AudioClip. Nothing is heard;
// each object keeps what is set on it, Play/Stop keep the playing state, and Play logs the clip it plays.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		internal AudioClip () { }
		public bool isReadyToPlay { get { return true; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop;
		public bool playOnAwake = true;
		public float volume = 1, pitch = 1;
		public float dopplerLevel = 1, spatialBlend;
		public int priority = 128;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play ()
		{
			playing = clip != null;
			if (playing)
				Debug.Log ("AudioSource " + name + " plays " + clip.name + (mute ? " (muted)" : ""));
		}
		public void Stop () { playing = false; }
	}
}

using UnityEngine;

/// <summary>
/// Plays the game's sound effects on AudioSources of its own object.
/// </summary>
public class SoundHandler : MonoBehaviour
{
	public static SoundHandler self;

	public AudioClip clip_ButtonPress;
	public AudioClip clip_Cannon;
	public AudioClip clip_Cone;
	public AudioClip clip_Ding;
	public AudioClip clip_Oil;
	public AudioClip clip_Rocket;
	public AudioClip clip_Smashed_1;
	public AudioClip clip_Smashed_2;
	public AudioClip clip_StopSign;
	public AudioClip clip_missile_long;
	public AudioClip clip_typewriter;

	AudioSource[] sources = new AudioSource[4];
	int nextSource = 0;

	void Awake()
	{
		self = this;
		for (int i = 0; i < sources.Length; i++)
			sources[i] = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// With overlap, the clip takes the next of the other sources in turn, so it plays beside the
	/// sounds already playing; without, it replaces whatever plays on the first source.
	/// </summary>
	public static void playClip(AudioClip clip, bool overlap = false, float volume = 1f)
	{
		if (self == null || clip == null)
			return;

		AudioSource source = self.sources[0];
		if (overlap)
		{
			self.nextSource = self.nextSource % (self.sources.Length - 1) + 1;
			source = self.sources[self.nextSource];
		}
		source.Stop();
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}

	public static void pauseAll()
	{
		AudioListener.pause = true;
	}

	public static void unPauseAll()
	{
		AudioListener.pause = false;
	}
}

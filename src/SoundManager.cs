// Plays sound effects from Resources/Sounds through AudioSources on its own kept GameObject (made on first use).
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	static SoundManager _instance;

	AudioSource effect;
	AudioSource concurrent;

	/// <summary>
	/// Made lazily on first use and kept across scene loads.
	/// </summary>
	public static SoundManager sharedInstance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("SoundManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<SoundManager>();
				// Two sources, so a concurrent effect never cuts off the main one.
				_instance.effect = go.AddComponent<AudioSource>();
				_instance.concurrent = go.AddComponent<AudioSource>();
			}
			return _instance;
		}
	}

	public AudioClip getAudioClip(string name)
	{
		return Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip;
	}

	public void playEffect(string name)
	{
		play(effect, name);
	}

	// plays beside the current effect without cutting it off
	public void concurrentPlayEffect(string name)
	{
		play(concurrent, name);
	}

	void play(AudioSource source, string name)
	{
		AudioClip clip = getAudioClip(name);
		// A missing clip is ignored; the source keeps its previous clip.
		if (clip) {
			source.clip = clip;
			source.Play();
		}
	}
}

/*
 * Keeps one persistent AudioSource player for weapon and tap sound effects, reachable through a
 * static Instance that Awake assigns.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class SFXManager : MonoBehaviour
{
    
    private static SFXManager _instance;

	[SerializeField]
	public AudioClip tap;

	[SerializeField]
	public AudioClip GranedLauncherFire;

	[SerializeField]
	public AudioClip SniperFire;

	[SerializeField]
	public AudioClip Handgun;

	[SerializeField]
	public AudioClip Mp5;

	[SerializeField]
	public AudioClip M29;

	[SerializeField]
	public AudioClip Shotgun;

	[SerializeField]
	public AudioClip Shotgun2;

	[SerializeField]
	public AudioClip ShotgunReload;

	[SerializeField]
	public AudioClip M29Reload;

	private AudioSource audioSource; 

    public static SFXManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // Destroy is deferred to the end of the frame, so a duplicate still runs the GetComponent
        // line below.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        audioSource = GetComponent<AudioSource>();
	}

    public void PlayBackgroundMusic(bool on){
		audioSource.mute = !on;
	}
    
    public void PlaySoundTap(){
		if (tap)
			audioSource.PlayOneShot (tap);
	}

	/// <summary>
	/// Only one-shot playback happens: with loop set to true nothing is played, though stopOthers
	/// still stops the source.
	/// </summary>
	public void PlaySound(AudioClip sound, bool loop = false, bool stopOthers = false){
		if (audioSource) {
			if(stopOthers){
				audioSource.Stop();
			}
			if(sound){
				if(!loop){
					audioSource.PlayOneShot(sound);
				}
			}
		}
	}

	/// <summary>
	/// Passing a clip only clears the local parameter; the source stops only when no clip is given.
	/// </summary>
	public void StopSound(AudioClip sound = null){
		if (sound != null) {
			sound = null;
		} else {
			audioSource.Stop ();
		}
	}

}

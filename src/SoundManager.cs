/*
 * Plays background music as a persistent singleton, choosing clips by game state and by
 * GameData.soundLoopCounter, which indexes each clip array. PlayState stops current playback and
 * any running PlaySound coroutine, builds a one- or two-clip list, and hands it to the coroutine.
 * With two clips, the coroutine plays the second after the first finishes. A penguin freeze halves
 * the pitch until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class SoundManager : MonoBehaviour
{
    
    private static SoundManager _instance;

	[SerializeField]
	private AudioClip[] normal;

	[SerializeField]
	private AudioClip[] endLoop;

	[SerializeField]
	private AudioClip[] gameOver;

	[SerializeField]
	private AudioClip[] intense;

	[SerializeField]
	private AudioClip[] breaks;

	[SerializeField]
	public AudioClip tap;

	[SerializeField]
	public AudioClip menu;

	private AudioSource audioSource;

	[SerializeField]
	private List<AudioClip> clips;

    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
			
		// Every instance subscribes, including a duplicate about to be destroyed; OnDestroy
		// removes each subscription.
		Penguin.PenguinFreezed += OnPenguineFreez;


        audioSource = GetComponent<AudioSource>();        
	}

    public void PlayBackgroundMusic(bool on){
		audioSource.mute = !on;
	}
    
    public void PlaySoundTap(){
		if (tap)
			audioSource.PlayOneShot (tap);
	}

	public void PlayState (State state = State.Normal){
		audioSource.Stop();
		clips = new List<AudioClip>();
		print("GameData.Instance.soundLoopCounter: " + GameData.Instance.soundLoopCounter);
		// StopCoroutine by name matches only coroutines started by name, as the one below is.
		StopCoroutine("PlaySound");
		switch (state) {
			case State.Menu:
				clips.Add(menu);
				break;
			case State.Normal:
				clips.Add(normal[GameData.Instance.soundLoopCounter]);
				break;
			case State.Breaks:
			// Breaks and Intense share one sequence: the break clip first, then the intense clip.
			case State.Intense:
				clips.Add(breaks[GameData.Instance.soundLoopCounter]);
				clips.Add(intense[GameData.Instance.soundLoopCounter]);
				break;
			case State.End:
				clips.Add(endLoop[GameData.Instance.soundLoopCounter]);
					break;
			case State.GameOver:
					clips.Add(gameOver[GameData.Instance.soundLoopCounter]);
					clips.Add(menu);
				break;
		}

		StartCoroutine("PlaySound", clips);
		
		
	}

	IEnumerator PlaySound(List<AudioClip> clips){
		audioSource.Stop();
		if(clips.Count == 1)
		{
			audioSource.clip = clips[0];
		}
		else
		{
			audioSource.clip = clips[0];
			audioSource.Play();
			// The wait is the clip length divided by the pitch read at this moment, so a 30 second
			// clip at pitch 0.5 waits 60 seconds. A later pitch change does not alter this wait.
			yield return new WaitForSeconds(clips[0].length / audioSource.pitch);
			audioSource.Stop();
			audioSource.clip = clips[1];
		}
		audioSource.Play();
	}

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

	public void StopSound(AudioClip sound = null){
		if (audioSource != null) {
			audioSource.Stop();
		} 
	}

	protected virtual void OnPenguineFreez(bool freez) {

		if(audioSource != null) {
			audioSource.pitch = freez ? 0.5f : 1.0f;
		}
	}

	void OnDestroy()
	{
		Penguin.PenguinFreezed -= OnPenguineFreez;
	}

	public enum State {
		Menu,
		Normal,
		Breaks,
		Intense,
		End,
		GameOver
	}
}

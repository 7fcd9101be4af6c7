/*
 * Plays the game's background music and two sound effects from AudioSources that Awake adds to one
 * persistent object. Every frame the music volume eases down toward 0.15 or up toward 0.5,
 * following the static shouldBgMusicDown flag. Effects are gated by isGameSFXEnable, which is read
 * from DataPreferance in Start, while the music checks isBGMusicEnable on each play call.
 */
using UnityEngine;

public class SoundManagerGame : MonoBehaviour 
{
	public static SoundManagerGame instance = null;
	/// <summary>
	/// Read once in Start; later setting changes take effect only if this field is assigned
	/// directly.
	/// </summary>
	public static bool isGameSFXEnable;
	public static bool shouldBgMusicDown;


	//=========Editor object and variable for easy access
	public AudioClip clipBgMusic;
	public AudioClip clipCollectCoin;
	public AudioClip clipExplosionBlast;

	AudioSource SpeakerBgMusic;
	AudioSource SpeakerCollectCoin;
	AudioSource SpeakerExplosionBlast;

	void Awake ()
	{
		// A second instance has its object destroyed, so only the first survives scene loads.
		if(!instance) 
		{
			instance = this;
		} 
		else 
		{
			Destroy (gameObject);
		}

		DontDestroyOnLoad (gameObject);

		// The music loops at 0.5, the same ceiling Update eases back up to.
		SpeakerBgMusic = AddAudioSourceByElmevo(clipBgMusic,true,true,0.5f);
		SpeakerCollectCoin = AddAudioSourceByElmevo(clipCollectCoin,false,false,0.7f);
		SpeakerExplosionBlast = AddAudioSourceByElmevo(clipExplosionBlast,false,false,0.9f);
	}


	// Use this for initialization
	void Start () 
	{
		isGameSFXEnable  = DataPreferance.instance.isSFXEnable();
	}


	public AudioSource AddAudioSourceByElmevo(AudioClip clip,bool loop,bool playAwake,float vol) 
	{
		AudioSource newSpeaker = gameObject.AddComponent<AudioSource>();
		newSpeaker.clip = clip;
		newSpeaker.loop = loop;
		newSpeaker.playOnAwake = playAwake;
		newSpeaker.volume = vol;
		return newSpeaker;
	}

	// Update is called once per frame
	void Update () 
	{
		// Steps of 0.02 per frame make the fade depend on frame rate; going from 0.5 to the 0.15
		// floor takes about 18 frames.
		if(shouldBgMusicDown){
			if(SpeakerBgMusic.volume >0.15f){
				SpeakerBgMusic.volume -= 0.02f; 
			}
		}else if(!shouldBgMusicDown){
			if(SpeakerBgMusic.volume <0.5f){
				SpeakerBgMusic.volume +=0.02f;
			}
		}
	}

	void FixedUpdate ()
	{
	}

	public void playStopBgMusic(bool playOrStop)
	{
		// Music starts only when the caller asks for it and the music setting is on; otherwise it
		// is stopped.
		if (playOrStop && DataPreferance.instance.isBGMusicEnable ()) {
			SpeakerBgMusic.Play();
		} else {
			SpeakerBgMusic.Stop();
		}
	}

	public void playStopCollectCoinSound(bool playOrStop)
	{
		if (playOrStop && isGameSFXEnable) {
			SpeakerCollectCoin.Play();
		} else {
			SpeakerCollectCoin.Stop();
		}
	}

	public void playExplosionBlast()
	{
		if (isGameSFXEnable) {
			SpeakerExplosionBlast.Play();
		}
	}
}	

/*
 * Plays sound effects and music through two AudioSources whose loudness is set by the mixer
 * parameters "musicVolume" and "audioVolume", in decibels. Track changes, fade-outs and fade-ins
 * run as coroutines that step the music parameter each frame. The mute toggles set their parameter
 * straight to -80 and update the matching UI label. The muted flags gate the entry points: muted
 * effects are not played, and a music change while muted only swaps the clip, so nothing is heard
 * until music is unmuted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class AudioEngine : MonoBehaviour {

	public AudioMixer audioMixer;

	public AudioSource musicSource;
	public AudioClip[] musicClips;

	public AudioSource audioSource;
	public AudioClip[] audioClips;

	public Text musicText;
	public Text audioText;

	private bool musicMuted;
	private bool audioMuted;

	//-----------------------------------------------------------------------

	public void PlaySound(int index, float vol)
	{
		// Out-of-range indices are ignored silently rather than throwing.
		if(!audioMuted && index>=0 && index<audioClips.Length)
			audioSource.PlayOneShot(audioClips[index], vol);
	}

	//-----------------------------------------------------------------------

	public void StopAudio()
	{
		if(audioSource.isPlaying)
			audioSource.Stop();
	}


	//-----------------------------------------------------------------------

	public void ChamgeMusicTrack (int tracknumber) {
		
		// When unmuted and the clip differs, the switch is faded; when muted, the clip is swapped
		// without playing. An unchanged track does nothing either way.
		if(musicSource.clip!=musicClips[tracknumber] && !musicMuted)
			StartCoroutine(FadeMusic(tracknumber));
		
		if(musicSource.clip!=musicClips[tracknumber] && musicMuted)
			musicSource.clip = musicClips[tracknumber];
	}

	//-----------------------------------------------------------------------
	
	IEnumerator FadeMusic (int tracknumber) {
		
		// Drops from -3 dB at 75 dB per second, so reaching -50 takes about 47/75 ≈ 0.63 s, then
		// swaps and starts the clip and rises back the same way, ending at -3 dB.
		float v = -3;
		
		while(v>-50)
		{
			audioMixer.SetFloat("musicVolume", v);
			yield return null; 
			v -= Time.deltaTime*75;
		}
		
		audioMixer.SetFloat("musicVolume", -50);
		musicSource.Stop();
		musicSource.clip = musicClips[tracknumber];
		musicSource.Play();
		
		v = -50;
		
		while(v<0)
		{
			audioMixer.SetFloat("musicVolume", v);
			yield return null; 
			v += Time.deltaTime*75;
		}
		
		audioMixer.SetFloat("musicVolume", -3);
	}

	//-----------------------------------------------------------------------

	public void FadeOut () {
		
		if(!musicMuted)
			StartCoroutine(FadeOutMusic());
	}

	//-----------------------------------------------------------------------
	
	IEnumerator FadeOutMusic () {
		
		float v = -3;
		
		while(v>-50)
		{
			audioMixer.SetFloat("musicVolume", v);
			yield return null; 
			v -= Time.deltaTime*75;
		}
		
		audioMixer.SetFloat("musicVolume", -50);
		musicSource.Stop();
	}
	
	//-----------------------------------------------------------------------

	public void FadeIn () {
		
		if(!musicMuted)
			StartCoroutine(FadeInMusic());
	}

	//-----------------------------------------------------------------------
	
	IEnumerator FadeInMusic () {
		
		musicSource.Play();
		
		float v = -50;
		
		while(v<0)
		{
			audioMixer.SetFloat("musicVolume", v);
			yield return null; 
			v += Time.deltaTime*75;
		}
		
		audioMixer.SetFloat("musicVolume", -3);
	}

	//-----------------------------------------------------------------------

	public void MuteMusic () {
	
		if(!musicMuted)
		{
			musicMuted = true;
			// A running fade would otherwise keep setting the volume.
			StopAllCoroutines();
			audioMixer.SetFloat("musicVolume", -80);
			musicText.text = "MUSIC: OFF";
		}
		else if(musicMuted)
		{
			// musicMuted is cleared first so the ChamgeMusicTrack call below takes its fading
			// branch instead of only swapping the clip.
			musicMuted = false;
			audioMixer.SetFloat("musicVolume", -3);
			musicText.text = "MUSIC: ON";
			
			if(musicSource.clip!=musicClips[0])
				ChamgeMusicTrack(0);
				
			if(!musicSource.isPlaying)
				musicSource.Play();
		}
	}

	//-----------------------------------------------------------------------

	public void MuteAudio () {
		
		if(!audioMuted)
		{
			StopAudio();
			audioMuted = true;
			audioMixer.SetFloat("audioVolume", -80);
			audioText.text = "AUDIO: OFF";
		}
		else if(audioMuted)
		{
			audioMuted = false;
			audioMixer.SetFloat("audioVolume", -3);
			audioText.text = "AUDIO: ON";
		}
	}

	//-----------------------------------------------------------------------
}

/*
 * Plays sound effects found by name in SEDB databases on two AudioSources, one for one-shot
 * effects and one for a looping effect. Requests made during a frame are held as at most one
 * pending one-shot and one pending loop. A new request replaces the pending one unless its
 * priority is lower, and LateUpdate plays and clears them. PlaySoundImmediate bypasses that queue.
 * Volume and mute apply to both sources and are kept in PlayerPrefs, and PlaySoundEvacuateBgm
 * fades BgmManager down for the length of one effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class SoundManager : SingletonBehaviour<SoundManager>
{
	private const string seVolumeKey = "Beldatra/littlebigfamily/SE";
	private const string seMuteKey = "Beldatra/littlebigfamily/SeMute";

	private class Request
	{
		public AudioClip	clip;
		public string			clipName;
		public float		volume;
		public float		pitch;
		public int			priority;
		public Request(AudioClip cl, string name, float v, float p, int pr)
		{
			clip = cl;
			this.clipName = name;
			volume = v;
			pitch = p;
			priority = pr;
		}
	};

	[SerializeField]
	private AudioSource		mAudio = null;

	[SerializeField]
	private AudioSource		mLoopAudio = null;

	private bool			mMute = false;
	private Request			request = null;
	private Request			loopRequest = null;
	
	private IDisposable bgmEvacuateSePlayer;

	[SerializeField]
	List<SEDB>				sedbs = new List<SEDB>();

	private float			mGlobalVolume = 1f;

	public float soundVolume
	{
		get
		{
			return mGlobalVolume;
		}
		set
		{
			mGlobalVolume = value;
			mAudio.volume = value;
			mLoopAudio.volume = value;
		}
	}

	public bool isMute
	{
		get
		{
			return mMute;
		}
		set
		{
			mMute = value;
			mAudio.mute = value;
			mLoopAudio.mute = value;
		}
	}
	[SerializeField]
	List<SEDB>              additionalSEDBs = new List<SEDB>();


	public void ClearAdditionalSEDB()
	{
		additionalSEDBs.Clear();
	}
	public void AddSEDB( SEDB sedb )
	{
		additionalSEDBs.Add(sedb);
	}

	/// <summary>
	/// Searches the base databases, then the added ones; the first match wins, and a name found in
	/// neither returns null, which makes every caller drop the request.
	/// </summary>
	AudioClip	Find(string clip)
	{
		foreach(var sedb in sedbs)
		{
			var tmp = sedb.FindByClip(clip);
			if(tmp != null) return tmp;
		}
		foreach (var sedb in additionalSEDBs)
		{
			var tmp = sedb.FindByClip(clip);
			if (tmp != null) return tmp;
		}

		return null;
	}



	public void PlaySound(string clip, int priority = 0)
	{
		PlaySound(clip, 1f, 1f, priority);
	}

	public void PlaySound(string clip, float volume, float pitch, int priority)
	{
		RegisterSound(clip, volume, pitch, priority);
	}

	public void PlaySoundImmediate(string clip, float volume = 1f, float pitch = 1f)
	{
		AudioClip audioClip = Find(clip);
		if (audioClip == null)
			return;
		Play(new Request(audioClip, clip, volume, pitch, 0));
	}

	public void PlaySoundLoop(string clip, float volume = 1f, float pitch = 1f, int priority = 0)
	{
		RegisterSoundLoop(clip, volume, pitch, priority);
	}

	void	RegisterSound(string clip, float volume, float pitch, int priority)
	{
		AudioClip audioClip = Find(clip);
		if (audioClip == null)
			return;

		// Example: a pending priority of 2 rejects a new priority 1, while a new priority 2
		// replaces it, so the latest of equal requests plays.
		if (request != null)
		{
			if (priority < request.priority)
				return;
		}
		request = new Request(audioClip, clip, volume, pitch, priority);
	}

	void	RegisterSoundLoop(string clip, float volume, float pitch, int priority)
	{
		AudioClip audioClip = Find(clip);
		if (audioClip == null)
			return;

		if (loopRequest != null)
		{
			if (priority < loopRequest.priority)
				return;
		}
		loopRequest = new Request(audioClip, clip, volume, pitch, priority);
	}

	/// <summary>
	/// Running after every Update lets all of a frame's requests compete before the survivor plays.
	/// </summary>
	void LateUpdate()
	{
		if(request != null)
		{
			Play(request);
			request = null;
		}

		if(loopRequest != null)
		{
			PlayLoop(loopRequest);
			loopRequest = null;
		}
	}

	void Play(Request req)
	{
		float v = req.volume * soundVolume;
		// Effective volume at or below 0.01 plays nothing; e.g. request volume 0.5 with
		// soundVolume 0.02 gives 0.01 and is skipped.
		if(req.clip != null && v > 0.01f)
		{
			mAudio.pitch = req.pitch;
			mAudio.PlayOneShot(req.clip, v);
		}
	}

	void PlayLoop(Request req)
	{
		float v = req.volume * soundVolume;
		if (req.clip != null && v > 0.01f)
		{
			mLoopAudio.clip = req.clip;
			mLoopAudio.volume = v;
			mLoopAudio.pitch = req.pitch;
			mLoopAudio.Play();
		}
	}

	/// <summary>
	/// With loopOnly only the loop stops; otherwise the pending one-shot is dropped and the
	/// one-shot source stops too.
	/// </summary>
	public void Stop(bool loopOnly = false)
	{
		if(!loopOnly) {
			request = null;
			mAudio.Stop();
		}
		loopRequest = null;
		mLoopAudio.Stop();
	}

	public void LoadVolume()
	{
		soundVolume = PlayerPrefs.GetFloat(seVolumeKey, 1f);
		isMute = (PlayerPrefs.GetInt(seMuteKey, 0) == 1);
	}

	public void SaveVolume()
	{
		PlayerPrefs.SetFloat(seVolumeKey, soundVolume);
		PlayerPrefs.SetInt(seMuteKey, isMute ? 1 : 0);
		PlayerPrefs.Save();
	}

	public override void SingleAwake()
	{
		DontDestroyOnLoad(gameObject);
		sedbs.Add( SharedDB.Find<SEDB>() );

		LoadVolume();
	}

	public void PlaySoundEvacuateBgm(string clip, float fadeSeconds = 0.3f)
	{
		SingletonBehaviour<BgmManager>.Instance.Suspend(fadeSeconds);
		

		AudioClip c = Find(clip);
		PlaySound(clip, 0);

        if (c == null)
        {
            Debug.LogWarning("Load fail:" + clip);
            return;
        }

		// Cancels an earlier pending resume, so only the latest effect's timer brings the BGM
		// back.
		if (bgmEvacuateSePlayer != null)
		{
			bgmEvacuateSePlayer.Dispose();
		}


		// The resume begins fadeSeconds before the clip ends; e.g. a 2 s clip with a 0.3 s fade
		// resumes at 1.7 s. AddTo disposes the timer when this component is destroyed.
		bgmEvacuateSePlayer = Observable.Timer(TimeSpan.FromSeconds(c.length - fadeSeconds)).Subscribe(_ => {
            SingletonBehaviour<BgmManager>.Instance.Resume(fadeSeconds);
        }).AddTo(this);
    }
}

/*
 * Plays one looping background track on the attached AudioSource, switches tracks with fades and
 * saves the mute flag. A track is looked up first among the serialized clips, then among clips
 * already loaded from asset bundles, and is otherwise loaded through AssetBundleLoader; each
 * result becomes a PlayInfo. Play and PreloadBgm put that PlayInfo in request, and
 * PlayRequestRoutine fades out, swaps the clip in PlayClip, clears request and fades back in.
 * FadeOut and FadeIn share isFading and startFadeTime. A bundle clip that has been replaced is
 * unloaded after a five-second wait, unless it is playing again by then.
 */
using System;
using System.Collections;
using Model;
using UnityEngine;
using System.Collections.Generic;

public class BgmManager : SingletonBehaviour<BgmManager>
{
	private const string bgmMuteKey = "Beldatra/littlebigfamily/BgmMute";

	[SerializeField]
	private AudioClip[] embededBgms;

	private AudioSource mAudio = null;
	private bool mMute = false;

	private float mGlobalVolume = 1f;

	private bool isFading = false;
	/// <summary>
	/// Real-time moment the running fade is measured from; FadeOut keeps it when a fade is already
	/// under way instead of resetting it.
	/// </summary>
	private float startFadeTime = 0.0f;

	/// <summary>
	/// Path of the latest Play request; a repeat of the same path is ignored, and Stop empties it
	/// so the same track can be played again.
	/// </summary>
	private string currentPath = null;

	[Serializable]
	private class PlayInfo
	{
		/// <summary>
		/// Set by PlayRequest and cleared by UnloadSoundAsset; RemovePlayInfo checks it after its
		/// delay, so a clip played again in the meantime stays loaded.
		/// </summary>
		public bool isUsing = false;

		public PlayInfo(AudioClip clip, bool isAssetBundle, string path)
		{
			this.Clip              = clip;
			this.IsAssetBundle     = isAssetBundle;
			this.path              = path;
		}

		public AudioClip Clip { get; private set; }

		public bool Fade { get; set; }

		public bool IsAssetBundle  { get; private set; }
		public string path { get; private set; }
	};

	private List<PlayInfo> loadedPlayInfoList;

	private PlayInfo request = null;
	private PlayInfo current = null;

	public override void SingleAwake()
	{
		mAudio = GetComponent<AudioSource>();
		LoadMute();
		LoadVolume();

		loadedPlayInfoList = new List<PlayInfo>();
	}

	public void Play(string path, bool fade = true)
	{
		if (currentPath == path)
			return;
		currentPath = path;

		// A switch still fading is cancelled and its pending bundle track is released, so the new
		// request can start its own fade.
		if(isFading == true)
		{
			StopFadeCoroutines();
			UnloadSoundAsset(request);
		}

		LoadBgmAsset(path, (PlayInfo info) =>
		{
			// A later Play or Stop may have changed currentPath while the asset loaded; the stale
			// result is dropped.
			if (currentPath != path)
				return;
			request = info;
			request.Fade = fade;
			PlayRequest();
		});
	}

	public void PreloadBgm(string path)
	{
		// Only stores the result; nothing plays until PlayPreloadedBgm, and currentPath is left
		// unchanged.
		LoadBgmAsset(path, (PlayInfo info) =>
		{
			request = info;
		});
	}

	public void PlayPreloadedBgm(bool fade = true)
	{
		StartCoroutine("PlayPreloadedBgmRoutine", fade);
	}

	private IEnumerator PlayPreloadedBgmRoutine( bool fade )
	{
		// Waits about five seconds of frame time for a preload to arrive, then ends without
		// playing anything.
		float maxTime = 5.0f;
		while(request == null)
		{
			maxTime -= Time.deltaTime;
			if(maxTime < 0.0f)
				yield break;
			yield return null;
		}

		request.Fade = fade;
		PlayRequest();
	}

	private void LoadBgmAsset(string path, Action<PlayInfo> onLoaded)
	{
		AudioClip targetClip = Array.Find(embededBgms, (AudioClip c) =>
		{
			return (c.name == path);
		});

		if (targetClip != null)
		{
			onLoaded( new PlayInfo(targetClip, false, path) );
			return;
		}

		PlayInfo loadedInfo = loadedPlayInfoList.Find((PlayInfo i) =>
		{
			return (i.path == path);
		});

        if (loadedInfo != null)
        {
			onLoaded(loadedInfo);
            return;
        }

		SingletonBehaviour<AssetBundleLoader>.Instance.Load<AudioClip>(path, (AudioClip c) =>
		{
			var info = new PlayInfo(c, true, path);
			onLoaded(info);
			if(!loadedPlayInfoList.Contains(info))
			{
				loadedPlayInfoList.Add(info);
			}
		});
	}

	private void PlayRequest()
	{
		request.isUsing = true;
		StartCoroutine("PlayRequestRoutine");
	}

	private IEnumerator PlayRequestRoutine()
	{
		bool fade = request.Fade;
		if (fade)
			yield return FadeOut(0.5f);

		PlayClip(request);
		request = null;

		if (fade)
			yield return FadeIn(0.5f);
		else
			mAudio.volume = SoundVolume;
	}

	public void Stop()
	{
		StopFadeCoroutines();
		StartCoroutine("StopRoutine");
		currentPath = String.Empty;
	}

	private IEnumerator StopRoutine()
	{
		yield return FadeOut(0.5f);

		// An empty PlayInfo makes PlayClip unload the current bundle track, because the paths
		// differ, and leaves the source without a clip.
		PlayClip(new PlayInfo(null, false, String.Empty));
		mAudio.volume = SoundVolume;
	}

	/// <summary>
	/// Only the fades of Suspend and Resume are stopped; a switch or stop under way finishes, since
	/// Resume could not start it again.
	/// </summary>
	public void Suspend(float fadeTime = 0.5f)
	{
		StopCoroutine("FadeIn");
		StopCoroutine("FadeOut");
		StartCoroutine("FadeOut", fadeTime);
	}

	public void Resume(float fadeTime = 0.5f)
	{
		StopCoroutine("FadeIn");
		StopCoroutine("FadeOut");
		StartCoroutine("FadeIn", fadeTime);
	}

	private IEnumerator FadeOut(float fadeTime = 0.5f)
	{
		// Example: if a fade-in began 0.2 s ago and fadeTime is 0.5, the first frame gives rate
		// 0.4 and volume 0.6 × SoundVolume, so the fade-out starts below full volume.
		if (!isFading)
		{
			startFadeTime = Time.realtimeSinceStartup;
		}

		isFading = true;

		if (fadeTime >= 0.001f)
		{
			float t = 1.0f;
			while (t > 0.001f)
			{
				// realtimeSinceStartup ignores Time.timeScale, so fades still progress while the
				// game is paused.
				float rate = (Time.realtimeSinceStartup - startFadeTime) / fadeTime;
				t = Mathf.Clamp((1.0f - rate), 0.0f, 1.0f);
				mAudio.volume = t * SoundVolume;
				yield return null;
			}
		}
		mAudio.volume = 0;
		isFading = false;
	}

	private IEnumerator FadeIn(float fadeTime = 0.5f)
	{
		isFading = true;
		startFadeTime = Time.realtimeSinceStartup;
		if (fadeTime >= 0.001f)
		{
			float t = 0.0f;
			while (t < 1.0f)
			{
				float rate = (Time.realtimeSinceStartup - startFadeTime) / fadeTime;
				t = Mathf.Clamp(rate, 0.0f, 1.0f);
				mAudio.volume = t * SoundVolume;
				yield return null;
			}
		}
		mAudio.volume = SoundVolume;
		isFading = false;
	}

	private float SoundVolume
	{
		get
		{
			return mGlobalVolume;
		}
		set
		{
			mGlobalVolume = value;
			mAudio.volume = value;
			if(value > 0.05f)
			{
				if(mAudio.isPlaying == false)
					mAudio.Play();
			}
		}
	}

	public bool IsMute
	{
		get
		{
			return mMute;
		}
		set
		{
			mMute = value;
			mAudio.mute = value;
		}
	}

	private void PlayClip(PlayInfo info)
	{
		if(info == null)
			return;

		if(current != null)
		{
			// 他のBGMの再生を始めたらアンロード
			if (current.path != info.path)
				UnloadSoundAsset(current);
		}

		current = info;
		mAudio.clip = current.Clip;
		mAudio.loop = true;

		mAudio.Play();
	}

    private void StopFadeCoroutines()
	{
		// These stop by name only, so they match the coroutines this class starts by name.
		StopCoroutine("FadeIn");
		StopCoroutine("FadeOut");
		StopCoroutine("StopRoutine");
		StopCoroutine("PlayRequestRoutine");
		StopCoroutine("PlayPreloadedBgmRoutine");
	}

	private void UnloadSoundAsset(PlayInfo info)
	{
		if(info == null)
			return;

		if (info.IsAssetBundle == false)
			return;
		
		// Marked unused before the delayed removal; a PlayRequest of the same info within five
		// seconds sets it again and keeps the clip.
		info.isUsing = false;

		StartCoroutine(RemovePlayInfo(info));
	}

	private IEnumerator RemovePlayInfo(PlayInfo info)
	{
		if(info == null)
			yield break;
		
		yield return new WaitForSeconds(5f);

		if (info.isUsing)
			yield break;

		loadedPlayInfoList.Remove(info);
		SingletonBehaviour<AssetBundleLoader>.Instance.Unload(info.Clip);
	}

	public void LoadMute()
	{
		IsMute = PlayerPrefs.GetInt(bgmMuteKey, 0) == 1;
	}

	public void SaveMute()
	{
		PlayerPrefs.SetInt(bgmMuteKey, IsMute ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void LoadVolume()
	{
	}
}

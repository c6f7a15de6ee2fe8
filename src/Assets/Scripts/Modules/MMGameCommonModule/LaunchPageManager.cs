/*
 * Runs first at launch. It fixes the frame rate at 60, turns off multi-touch, points
 * UnlockManager's product ids at the ids for this store and loads the saved level. After a short
 * wait it enters the studio module, applies the saved mute setting and background volume, loads
 * common sounds and opens the home page behind a launch loading screen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
public class LaunchPageManager : MonoBehaviour {
	[Header("ios iap id")]
	public string ios_full_version = string.Empty;
	public string ios_all_content = string.Empty;
	public string ios_all_level = string.Empty;
	public string ios_no_ads = string.Empty;

	[Header("google play iap id")]
	public string gp_full_version = string.Empty;
	public string gp_all_content = string.Empty;
	public string gp_all_level = string.Empty;
	public string gp_no_ads = string.Empty;

	[Header("amazon iap id")]
	public string amazon_full_version = string.Empty;
	public string amazon_all_content = string.Empty;
	public string amazon_all_level = string.Empty;
	public string amazon_no_ads = string.Empty;

	[Header("Other")]
	[Range(0.1f,1f)]
	public float bgVolume = 1f;

	IEnumerator Start ()
	{
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;

		UnlockManager.full_version = ios_full_version.Trim ();
		UnlockManager.all_content = ios_all_content.Trim ();
		UnlockManager.all_level = ios_all_level.Trim ();
		UnlockManager.no_ads = ios_no_ads.Trim ();

        UnlockManager.instance.Init();

		// The iOS ids are the default; on Android a platform code of 32 selects the gp_ ids and
		// any other code the amazon_ ids. These strings also serve as PlayerPrefs keys for the
		// unlock flags.
		if (Application.platform == RuntimePlatform.Android) {
		int code = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
		if (code == 32) {
			UnlockManager.full_version = gp_full_version.Trim ();
			UnlockManager.all_content = gp_all_content.Trim ();
			UnlockManager.all_level = gp_all_level.Trim ();
			UnlockManager.no_ads = gp_no_ads.Trim ();
		} else {
			UnlockManager.full_version = amazon_full_version.Trim ();
			UnlockManager.all_content = amazon_all_content.Trim ();
			UnlockManager.all_level = amazon_all_level.Trim ();
			UnlockManager.no_ads = amazon_no_ads.Trim ();
		}
		}

		yield return new WaitForSeconds (0.12f);
        ModuleManager.Instance.EnterModule("comb1.0_studio", false);
        // The saved int defaults to 1; 0 mutes all audio.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        AudioManager.Instance.bgMusicVolume = bgVolume;

        AudioManager.Instance.LoadCommSound();
        Loading loading=  Loading.Create("HomePage", 0f);
        loading.isLaunchLoading = true;
        loading.nextDelay = 2f;
    }
}

/*
 * Holds named groups of sound clips and plays one at random on every Nth request, never repeating
 * the last clip when more than one clip exists. GamePageManager is the base for game pages: it
 * keeps these groups in a dictionary, plays them through a lazily added AudioSource, pauses time
 * during interstitial ads, and shows a lock overlay for scenes not yet unlocked. After preloading
 * it registers unlock listeners, calls the subclass's Init and removes the loading screen, with
 * OnLoadingRemoved as the next step; OnDestroy undoes the subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundMapData {
	public string[] m_SoundList;
	public int m_PlayInterval;
	public int m_PlayCallCount;
	public int m_LastPlaySound;

	public SoundMapData(string[] snds, int playInterval) {
		m_SoundList = snds;
		m_PlayInterval = playInterval;
		// Starting the counter at the interval makes the first RandomPlaySound call play; with an
		// interval of 3 the calls then play on the 1st, 4th, 7th and so on.
		m_PlayCallCount = m_PlayInterval;
	}

	public void PlaySound( AudioSource audioSource, int index ) {
		// Clip names are Resources paths, loaded on every play.
		var audioClipObj = Resources.Load<AudioClip>( m_SoundList[ index ] );
		audioSource.PlayOneShot ( audioClipObj, 1 );
	}

	public void RandomPlaySound( AudioSource audioSource ) {
		m_PlayCallCount++;
		if (m_PlayCallCount >= m_PlayInterval) {
			m_PlayCallCount = 0;
			int index = Random.Range(0, m_SoundList.Length);
			// Redraws until the index differs from the last one; with a single clip it keeps the
			// repeat, since no other index exists.
			while(m_LastPlaySound == index && m_SoundList.Length > 1) {
				index = Random.Range(0, m_SoundList.Length);
			}

			PlaySound(audioSource, index);

			m_LastPlaySound = index;
		}
	}

	public void ImmediatelyPlaySound ( AudioSource audioSource )
	{
		m_PlayCallCount++;
		// Plays regardless of the counter and sets it to 0, so the next random play waits a full
		// interval.
		m_PlayCallCount = 0;
		int index = Random.Range (0, m_SoundList.Length);
		while (m_LastPlaySound == index && m_SoundList.Length > 1) {
			index = Random.Range (0, m_SoundList.Length);
		}

		PlaySound (audioSource, index);

		m_LastPlaySound = index;

	}

	public void ResetPlayInterval ( )
	{
		m_PlayCallCount = m_PlayInterval;
		// A last index of -1 lets any clip be picked next, and the full counter makes the next
		// RandomPlaySound play at once.
		m_LastPlaySound = -1;
	}
}


public abstract class GamePageManager : BasePageManager {
	[Header("Particles")]
	public ParticleSystem levelfinishParticle ;
	public ParticleSystem togetherParticle;
	public ParticleSystem quanpingParticle;
	public ParticleSystem quanpingsmallParticle ;

	[HideInInspector]
	public bool STEP_1 = false;
	[HideInInspector]
	public bool STEP_2 = false;
	[HideInInspector]
	public bool STEP_3 = false;
	[HideInInspector]
	public bool STEP_4 = false;
	[HideInInspector]
	public bool STEP_5 = false;

	public static GamePageManager gamePageInstance;

	private AudioSource m_soundAudio;
	private AudioSource soundAudio {
		get {
			// The AudioSource is added on first use, with looping and play-on-awake off.
			if ( !m_soundAudio ) {
				m_soundAudio = gameObject.AddComponent<AudioSource>();
				m_soundAudio.loop = false;
				m_soundAudio.playOnAwake = false;
			}
			return m_soundAudio;
		}
	}

	public Dictionary< string, SoundMapData > m_SoundMap = new Dictionary< string, SoundMapData >();

	abstract protected void Init ();
	abstract protected void OnLoadingRemoved();

	protected virtual void Start() {
		PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;
		gamePageInstance = this;
		StartPreLoad ();
	}

	void OnAdsShowHandler(AdType at) {
		if (at == AdType.AdInterstitial) {
			// Game time is frozen only for interstitial ads and restored to 1 when one is removed.
			Time.timeScale = 0;
		}
	}

	void OnAdsRemoveHandler(AdType at) {
		if (at == AdType.AdInterstitial) {
			Time.timeScale = 1;
		}
	}

	protected override void PreLoadComplete() {
		base.PreLoadComplete( );
		
		Messenger.AddListener( GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents );
		Messenger.AddListener( GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels );
		Init();
		RemoveLoading();
	}

	protected void RemoveLoading() {
		if(Loading.current) {
			// The handler is attached before Remove is called so it is in place when the loading
			// screen reports removal; without a loading screen the subclass step runs straight
			// away.
			Loading.current.OnRemoved += (Loading loading)=> {
				OnLoadingRemoved();
			};
			Loading.current.Remove();
		} else {
			OnLoadingRemoved();
		}
	}
		
	protected virtual void OnUnlockContents() {

	}

	protected virtual void OnUnlockLevels() {
		
	}

	public void SetSounds( string[] snd, int playInterval, string soundMapName = "default" ) {
		SoundMapData soundData = null;
		// An existing group keeps its counter and last clip; only its list and interval change.
		if (m_SoundMap.TryGetValue(soundMapName, out soundData)) {
			soundData.m_SoundList = snd;
			soundData.m_PlayInterval = playInterval;
		} else {
			soundData = new SoundMapData(snd, playInterval);
			m_SoundMap.Add(soundMapName, soundData);
		}
	}

	public void SetSounds( params string[] snd ) 
	{
		SetSounds(snd, 3, "default");
	}

	public void ResetSoundRandCount( string soundMapName = "default") {
		SoundMapData soundData = null;
		if(m_SoundMap.TryGetValue(soundMapName, out soundData)) {
			soundData.ResetPlayInterval();
		}
	}

	public void PlayRandomSound( string soundMapName = "default" ) {
		SoundMapData soundData = null;
		if(m_SoundMap.TryGetValue(soundMapName, out soundData)) {
			soundData.RandomPlaySound(soundAudio);
		}
	}

	public void PlayRandomSoundImmediately( string soundMapName = "default") {
		SoundMapData soundData = null;
		if (m_SoundMap.TryGetValue(soundMapName, out soundData)) {
			soundData.ImmediatelyPlaySound (soundAudio);
		}
	}

	public void PlayAudio ( string path, bool addRandomCount = true, string soundMapName = "default" ) {
		if (addRandomCount) {
			SoundMapData soundData = null;
			if (m_SoundMap.TryGetValue (soundMapName, out soundData)) {
				// A directly played clip still counts toward the group's interval, so it delays
				// the next random play.
				soundData.m_PlayCallCount++;
			}
		}

		var audioClipObj = Resources.Load<AudioClip> (path);
		soundAudio.PlayOneShot ( audioClipObj, 1 );
	}

	public void StopSound() {
		soundAudio.Stop ();
	}

	public void ShowSceneLock ( string sceneId, System.Action onLockRemoved ) 
	{
		// A locked scene gets an overlay, created from the "SceneLocked" prefab and placed first
		// under the Canvas-tagged object so it draws behind its siblings, which receives the
		// callback; an unlocked scene invokes the callback at once.
		if ( !UnlockManager.instance.GetMapSceneUnlockStatus( sceneId ) ) {
			var lockedScenePrefab  = Resources.Load<Transform> ("SceneLocked");
			var lockedScen = GameObject.Instantiate ( lockedScenePrefab );
			var lockedController = lockedScen.GetComponent<ScenLockedController> ();
			lockedController.unlockId = sceneId;
			lockedController.removed = onLockRemoved;

			var c = GameObject.FindWithTag ("Canvas").transform;

			lockedScen.SetParent ( c );
			lockedScen.SetAsFirstSibling ();
			lockedScen.localScale = Vector3.one;
			lockedScen.localPosition = Vector3.zero;
		} else {
			if ( onLockRemoved != null ) 
				onLockRemoved ();
		}
	}

	protected override void OnDestroy() {
		// These removals mirror the subscriptions made in Start and PreLoadComplete.
		Messenger.RemoveListener( GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents );
		Messenger.RemoveListener( GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels );
		PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
		base.OnDestroy();
	}

}

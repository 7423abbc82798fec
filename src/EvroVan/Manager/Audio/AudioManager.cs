/*
 * Routes game sounds to Unity AudioSources or, on Android, to one of three native players picked
 * by audioType. The first instance becomes the static Instance and survives scene loads; any later
 * one destroys itself. SoundPlay checks the user's sound setting and the platform before choosing
 * a backend, while effects and background music always use the Unity player. In native modes on
 * Android, Awake preloads every piano and guitar clip listed in the instrument config.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EvroVan.Manager.Resource;
using EvroVan.Enumeration.Resource;
using EvroVan.Game;

namespace EvroVan.Manager.Audio
{
	/// <summary>
	/// Android platform, call native java AudioManager.
	/// unity platform, use UnityEngine.AudioSource
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		private const string ResourcePath="audios/";
		public static AudioManager Instance;

        /// <summary>
        /// Static, so it outlives one instance; Awake sets it false, onAudioLoaded sets it true,
        /// and only the auto case in SoundPlay reads it.
        /// </summary>
        private static bool androidSoundPoolLoaded = false;
		public AudioType audioType;
		private UnityAudioPlayer unityAudioPlayer;

		private void Awake()
		{
			if (Instance == null)
			{
				// 初始化
				unityAudioPlayer = Elvinex.Util.GameObjectUtil.GetInstanceOrCreate<UnityAudioPlayer> ();

				Instance = this;
				// Preloading starts for every mode except unity, and the coroutines end at once
				// off Android; auto falls to the default branch of preloadAudio and loads nothing
				// there.
				if (audioType != AudioType.unity) {
					androidSoundPoolLoaded = false;
					StartCoroutine (preloadAndroidSound (InstrumentType.Piano));
					StartCoroutine (preloadAndroidSound (InstrumentType.Guitar));
				}
				DontDestroyOnLoad(gameObject);
			}
			else if (Instance != this)
			{
				// 出现第2个时，删除他自己
				Destroy(transform.gameObject);
			}
		}

		void OnDestroy(){
			Debug.Log ("AudioManager OnDestroy");
			// Only the live singleton releases the native audio track player, and it does so for
			// any audioType on Android.
			if (Instance == this && Application.platform == RuntimePlatform.Android) {
				AndroidAudioTrackPlayer.releaseAudioPlayer ();
			}
		}

		/// <summary>
		/// The string argument is ignored; the call only marks the sound pool as ready for the auto
		/// mode.
		/// </summary>
		public void onAudioLoaded(string result){
			Debug.Log ("onAudioLoaded");
			androidSoundPoolLoaded = true;
		}

		/// <summary>
		/// Has no yield after its platform check, so StartCoroutine runs it to the end in one call.
		/// </summary>
		private System.Collections.IEnumerator preloadAndroidSound(InstrumentType type){
			if (Application.platform != RuntimePlatform.Android) {
				yield break;
			} 
			// 注意：这里instrumentCategoryMap对象里面的key 必须 全部小写，否则取不出正确的instrumentId,只能取出0
			String typeName = type.ToString ().ToLower();
			Dictionary<string,List<string>> all = JsonManager.Load<Dictionary<string,List<string>>>(ConfigResourceName.Instrument);

			if (all.ContainsKey (typeName)) {
				List<string> list = all [typeName];
				foreach (string audioName in list) {
					preloadAudio (typeName, audioName);
				}
			}
		}

		/// <summary>
		/// Builds the asset path without an extension, e.g. piano and c4 give audios/piano/c4, and
		/// hands it to the load method of the selected native backend.
		/// </summary>
		private void preloadAudio(string typeName, string audioName){
			switch (audioType) {
			case AudioType.androidSoundPool:
				String path = ResourcePath + typeName + "/" + audioName;
				AndroidSoundPoolPlayer.load (path);
				break;
			case AudioType.androidOpenSLESBuffer:
				String path2 = ResourcePath + typeName + "/" + audioName;
				AndroidOpenSLBufferPlayerPool.load (path2);
				break;
            case AudioType.androidAudioTrack:
                    String path3 = ResourcePath + typeName + "/" + audioName;
				AndroidAudioTrackPlayer.load (path3);
                break;
			default:
				break;
			}

		}


		/// <summary>
		/// Always uses the Unity player and does not check the sound setting itself.
		/// </summary>
		public void EffectPlay (string bundlePath, string audioName, float volume = 1f)
		{
			UnityPlay (bundlePath, audioName, volume);
		}

		public AudioSource BGMPlay (string bundlePath, string audioName, float volume = 1f)
		{
			// Returns null when sound is off, so callers must accept a null AudioSource.
			if(!Common.Constant.Facade.UserService.Get().soundOn){
				return null;
			}
			return UnityBGMPlay (bundlePath, audioName, volume);
		}

		/// <summary>
		/// When the app run in background, don't pause
		/// </summary>
		/// <param name="audioSource">Audio source.</param>
		public void BGMPause(AudioSource audioSource){
			UnityBGMPause (audioSource);
		}

		public void BGMStop(AudioSource audioSource){
			UnityBGMStop (audioSource);
		}

		public void BGMSetVolume(AudioSource audioSource, float volume){
			UnityBGMSetVolume (audioSource, volume);
		}

		#region Sound

		/// <summary>
		/// Off Android every mode plays through Unity; on Android, auto uses the sound pool once
		/// onAudioLoaded has run and Unity before that.
		/// </summary>
		public void SoundPlay (string bundlePath, string audioName, float volume = 1f)
		{
			if (!Common.Constant.Facade.UserService.Get().soundOn) {
				return;
			}
			if (Application.platform == RuntimePlatform.Android) {
				// Native backends then append .mp3, e.g. audios/piano and c4 become
				// audios/piano/c4.mp3.
				String path = bundlePath + "/" + audioName;
				switch (audioType) {
				case AudioType.auto:
                        if (androidSoundPoolLoaded) {
						    androidSoundPoolPlay (path, volume);
					    } else {
						    UnityPlay (bundlePath, audioName, volume);
					    }
					break;
				case AudioType.androidSoundPool:
					androidSoundPoolPlay (path, volume);
					break;
				case AudioType.androidOpenSLESBuffer:
					openSLESBufferPlay (path, volume);
					break;
				case AudioType.androidAudioTrack:
					audioTrackPlay (path, volume);
					break;
				case AudioType.unity:
					UnityPlay (bundlePath, audioName, volume);
					break;
				default:
					UnityPlay (bundlePath, audioName, volume);
					break;
				}
			} else {
				UnityPlay (bundlePath, audioName, volume);
			}
		}

		private void androidSoundPoolPlay(string audioName, float volume = 1f){
			String path = audioName+".mp3";
			AndroidSoundPoolPlayer.play (path, volume);
		}

		private void openSLESBufferPlay(string audioName, float volume = 1f){
			String path = audioName+".mp3";
			AndroidOpenSLBufferPlayerPool.play (path, volume);

		}

		private void audioTrackPlay(string audioName, float volume = 1f){
			String path = audioName+".mp3";
			AndroidAudioTrackPlayer.play (path, volume);
		}

		private void UnityPlay (string bundlePath, string audioName, float volume = 1f)
		{
			unityAudioPlayer.Play (bundlePath, audioName, volume);
		}

		#endregion



		#region BGM

		/// <summary>
		/// BGMPlay never passes isLoop, so music started through this class always loops.
		/// </summary>
		private AudioSource UnityBGMPlay (string bundlePath, string audioName, float volume = 1f, bool isLoop=true)
		{			
			return unityAudioPlayer.BGMPlay (bundlePath, audioName, volume, isLoop);
		}

		private void UnityBGMSetVolume (AudioSource audioSource, float volume)
		{
			unityAudioPlayer.BGMSetVolume (audioSource, volume);
		}

		private void UnityBGMPause (AudioSource audioSource)
		{
			unityAudioPlayer.BGMPause (audioSource);
		}

		private void UnityBGMStop (AudioSource audioSource)
		{
			unityAudioPlayer.BGMStop (audioSource);
		}

		#endregion
	}
}

/*
 * Plays clips loaded from asset bundles on child GameObjects, each with its own AudioSource.
 * One-shot sounds are tracked in playList, capped by handleConcurrent and destroyed by a coroutine
 * when the clip ends; background music objects are returned to the caller, not tracked, and end
 * only through BGMStop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvroVan.Manager.Resource;

namespace EvroVan.Manager.Audio
{
	/// <summary>
	/// using UnityEngine.AudioSource to play any audio
	/// </summary>
	public class UnityAudioPlayer : MonoBehaviour {
		private List<GameObject> playList = new List<GameObject>();
		/// <summary>
		/// Cap on tracked one-shot sounds; background music does not count toward it.
		/// </summary>
		int maxConcurrentPlayer = 24;


		public void Play(string bundlePath, string audioName, float volume = 1f)
		{
			handleConcurrent ();

			AudioClip audioClip = GetAudioClip(bundlePath, audioName);
			if (audioClip != null)
			{
				GameObject soundClip = new GameObject(this.name == null ? "SoundClip" : this.name);
				soundClip.transform.parent = transform;
				AudioSource audio = soundClip.AddComponent<AudioSource>();

				StartCoroutine(PlayClipEndDestroy(audioClip, soundClip));

				audio.pitch = 1f;
				audio.volume = volume;
				audio.clip = audioClip;
				audio.Play();
				playList.Add (soundClip);
			}
		}

		/// <summary>
		/// Runs before each new sound and, at the cap, removes from the oldest end. With 24 entries
		/// cutLength is 0 and only index 0 goes, leaving 23 before the new one is added; with 25,
		/// indices 1 and 0 go.
		/// </summary>
		private void handleConcurrent(){
			if (playList.Count >= maxConcurrentPlayer) {
				int cutLength = playList.Count - maxConcurrentPlayer;
				for(int i = cutLength; i >= 0; --i){
					GameObject g = playList [i];
					if(g!=null){
						AudioSource audioSource = g.GetComponent<AudioSource> ();
						audioSource.Stop ();
						Destroy (g);
					}
					// Removal runs from high index to low so the lower indices stay valid; entries
					// whose object is already destroyed are just dropped from the list.
					playList.RemoveAt (i);
				}

			}
		}


		/// <summary>
		/// load the audio clip from the asset bundle
		/// </summary>
		/// <param name="audioName"></param>
		/// <returns></returns>
		static AudioClip GetAudioClip(string bundlePath, string audioName)
		{
			return AssetBundleManager.Load<AudioClip> (bundlePath, audioName);
		}

		/// <summary>
		/// destroy the sound component if the audio is played complete.
		/// </summary>
		/// <param name="audioClip"></param>
		/// <param name="soundObj"></param>
		/// <returns></returns>
		System.Collections.IEnumerator PlayClipEndDestroy(AudioClip audioClip, GameObject soundObj)
		{
			if (soundObj == null || audioClip == null)
			{
				yield break;
			}
			// WaitForSeconds counts scaled time, so multiplying by timeScale matches the real clip
			// length: a 2 s clip at timeScale 0.5 waits 1 scaled second, which is 2 real seconds.
			yield return new WaitForSeconds(audioClip.length * Time.timeScale);
			playList.Remove (soundObj);
			Destroy(soundObj);
		}

		/// <summary>
		/// Set the volume of the audioSource Clip
		/// </summary>
		/// <param name="audioSource"></param>
		/// <param name="volume"></param>
		public void BGMSetVolume (AudioSource audioSource, float volume)
		{
			if (audioSource != null) {
				audioSource.volume = volume;
			}
		}


		/// <param name="bgmName"></param>
		/// <param name="volume"></param>
		public AudioSource BGMPlay (string bundleName, string bgmName, float volume = 1f, bool isLoop = true)
		{
			if (null == bgmName) {
				return null;
			}
			AudioClip audioClip = GetAudioClip (bundleName, bgmName);
			if (audioClip != null) {
				// Loops by default and names the object BGMSound.
				return PlayBGMAudioClip (audioClip, volume, isLoop, "BGMSound");
			}
			return null;
		}

		private AudioSource PlayBGMAudioClip (AudioClip audioClip, float volume = 1f, bool isLoop = false, string name = null)
		{
			if (audioClip == null) {
				return null;
			}
			GameObject clip = new GameObject (name);
			clip.transform.parent = transform;
			AudioSource audioSource = clip.AddComponent<AudioSource> ();
			audioSource.clip = audioClip;
			audioSource.volume = volume;
			audioSource.loop = isLoop;
			audioSource.pitch = 1f;
			audioSource.Play ();
			return audioSource;
		}

		/// <summary>
		/// When the app run in background, don't pause
		/// </summary>
		/// <param name="audioSource"></param>
		public void BGMPause (AudioSource audioSource)
		{
			if (audioSource != null) {
				audioSource.Pause ();
			}
		}

		public void BGMStop (AudioSource audioSource)
		{
			// Destroying the object stops the sound and removes its AudioSource; the caller's
			// reference then compares equal to null.
			if (audioSource != null && audioSource.gameObject) {
				Destroy (audioSource.gameObject);
			}
		}

	}
}

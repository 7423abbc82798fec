/*
 * Starts background sounds through AudioManager, keeps each returned AudioSource in one static
 * list and fades them all out on request. The fade runs on a System.Timers timer whose callback
 * hands the work to the Unity main thread, lowering each volume by 0.05 every 60 ms and stopping a
 * source once it reaches 0.02 or below; a full-volume sound takes about 21 ticks, roughly 1.3 s.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System.Timers;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using EvroVan.Manager.Audio;

namespace EvroVan.Manager.Audio
{
	public static class BgAudioManager
	{
		public static void playSound (BgSound bgSoundName, float volume = 1f, string path = "audios/bg_sounds")
		{
			if (!Common.Constant.Facade.UserService.Get().soundOn) {
				return;
			}
			int id = (int)bgSoundName;
			Debug.LogFormat ("bgaudio -> {0}", id);

			bgSoundsPlaying.Add (AudioManager.Instance.BGMPlay (path, "" + id, volume));
		}


		static Timer timer=null;

		/// <summary>
		/// Calling it again stops the old timer and starts a new one; the fade goes on from the
		/// current volumes.
		/// </summary>
		public static void StopBgSoundSlowly ()
		{
			if (null != timer) {
				timer.Stop ();
			}

			timer = new Timer ();
			timer.Elapsed += new ElapsedEventHandler (StopBgSoundHandle);
			timer.AutoReset = true;
			timer.Interval=60;
			timer.Enabled = true;
		}

		private static void StopBgSoundHandle (object src, ElapsedEventArgs args)
		{
			UnityMainThreadDispatcher.Instance().Enqueue(() => {
				for(int i=0; i<bgSoundsPlaying.Count; ++i){
					AudioSource item = bgSoundsPlaying[i];
					if(item.volume <= 0.02f){
						AudioManager.Instance.BGMStop (item);
						bgSoundsPlaying.Remove (item);
						// Steps back so the element that the removal shifted into slot i is not
						// skipped.
						--i;
					}else{
						AudioManager.Instance.BGMSetVolume (item, item.volume-0.05f);
					}
				}

				if (bgSoundsPlaying.Count == 0) {
					Debug.Log ("bgaudio -> all audio stop complete");
					if (null != timer) {
						timer.Stop ();
					}
					timer = null;
				}
			});

		}
			
		private static List<AudioSource> bgSoundsPlaying = new List<AudioSource> ();
	}
}

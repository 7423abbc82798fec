/*
 * Forwards load, play, preload and release calls by name to one native Java audio object, built
 * once from the current Unity activity with a second argument of 0.
 */
using UnityEngine;

namespace EvroVan.Manager.Audio
{
	public class AndroidAudioTrackPlayer
	{
		private static readonly AndroidJavaClass unityActivityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		private static readonly AndroidJavaObject activityObj = unityActivityClass.GetStatic<AndroidJavaObject> ("currentActivity");

		private static readonly AndroidJavaObject audio = new AndroidJavaObject ("com.elvinexapp.common.audio.AudioTrackAudio", 
			                                                  activityObj, 0);

		public static void load(string soundName){
			audio.Call ("load", soundName);
		}
		public static void play(string soundName, float volume){
			// The native call's int result is dropped, while the pool wrappers return theirs.
			audio.Call<int> ("play", soundName, volume);
		}

		/// <summary>
		/// Sample rate in hertz, 44100 unless given.
		/// </summary>
		public static void preloadAudioPlayer(int sampleRate=44100){
			audio.Call ("preloadAudioPlayer", sampleRate);
		}
		public static void releaseAudioPlayer(){
			audio.Call ("releaseAudioPlayer");
		}
	}
}

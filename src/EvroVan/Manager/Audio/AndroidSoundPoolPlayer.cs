/*
 * Static bridge to one native Java sound pool, built once from a limit of 12 and the current Unity
 * activity; each method forwards its arguments by method name and returns the native int where
 * there is one.
 */
using UnityEngine;

namespace EvroVan.Manager.Audio
{
	public class AndroidSoundPoolPlayer
	{
		private static readonly AndroidJavaClass unityActivityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		private static readonly AndroidJavaObject activityObj = unityActivityClass.GetStatic<AndroidJavaObject> ("currentActivity");
		private const int maxConcurrentCount = 12;

		private static readonly AndroidJavaObject soundPool = new AndroidJavaObject ("com.elvinexapp.common.audio.AndroidSoundPoolAudio", 
			                                                  maxConcurrentCount, activityObj);

		public static void load(string soundName){
			soundPool.Call ("load", soundName);
		}
		/// <summary>
		/// Returns the native int; the methods below take a sampleId or soundId and pass it on as
		/// given.
		/// </summary>
		public static int play(string soundName, float volume){
			return soundPool.Call<int> ("play", soundName, volume);
		}

		public static void setVolume(int sampleId, float volume){
			soundPool.Call ("setVolume", sampleId, volume);
		}

		public static void setMute(int sampleId){
			soundPool.Call ("setMute", sampleId);
		}

		public static void stop(int sampleId){
			soundPool.Call ("stop", sampleId);
		}

		public static void setPriority(int sampleId, int priority){
			soundPool.Call ("setPriority", sampleId, priority);
		}

		public static void unLoad(int soundId){
			soundPool.Call ("unLoad", soundId);
		}

		/// <summary>
		/// Calls the native method getConcurrentCount, whose name differs from this wrapper's.
		/// </summary>
		public static int getConcurrentAudioCount(){
			return soundPool.Call<int> ("getConcurrentCount");
		}

	}
}

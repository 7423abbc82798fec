/*
 * Forwards load and play calls by name to one native Java buffer player pool, built once from the
 * current Unity activity with a limit of 12 and MODE.STREAM; play returns the native call's int
 * unchanged.
 */
using UnityEngine;

namespace EvroVan.Manager.Audio
{
	public class AndroidOpenSLBufferPlayerPool
	{
		private static readonly AndroidJavaClass unityActivityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		private static readonly AndroidJavaObject activityObj = unityActivityClass.GetStatic<AndroidJavaObject> ("currentActivity");
		private const int maxConcurrentCount = 12;

		private static readonly AndroidJavaObject soundPool = new AndroidJavaObject ("com.elvinexapp.common.audio.OpenSLBufferPlayerPool", 
			                                                  maxConcurrentCount, activityObj, MODE.STREAM);

		public static void load(string soundName){
			soundPool.Call ("load", soundName);
		}
		public static int play(string soundName, float volume){
			return soundPool.Call<int> ("play", soundName, volume);
		}
	}
}

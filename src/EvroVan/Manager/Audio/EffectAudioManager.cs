/*
 * Plays an effect by its enum number as clip name, e.g. value 7 loads clip 7 from
 * audios/effect_sounds; the correct-note tone goes to SongManager instead.
 */
using UnityEngine;

namespace EvroVan.Manager.Audio
{
	public class EffectAudioManager
	{
		public static void playSound (EffectSound soundName, float volume = 1f, string path = "audios/effect_sounds")
		{
			if (!Common.Constant.Facade.UserService.Get().soundOn) {
				return;
			}
			int id = (int)soundName;
			if (id == (int)(EffectSound.CorrectNoteTone)) {
				// 音源优化加速播放
				SongManager.Instance.PlaySingleNote ();
				return;
			}

			AudioManager.Instance.EffectPlay (path, "" + id, volume);
		}
	}
}

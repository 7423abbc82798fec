/*
 * Plays a cat's own sound effect, by cat id; other ids play nothing.
 */
using EvroVan.Manager.Audio;

namespace EvroVan.Manager
{
    public static class CatSoundManager
    {
        /// <summary>
        /// CatRandomWindow.FeedBtnClick calls this before trying the feed, so the cat's sound plays
        /// even when feeding fails for lack of cat food.
        /// </summary>
        public static void PlayCatSound(int catId)
        {
            switch (catId)
            {
                // Each case ties one cat id to its own EffectSound member, so a new cat with a
                // sound needs both a case here and that member.
                case 201:
                    EffectAudioManager.playSound(EffectSound.Cat201BellaSound);
                    break;
                case 202:
                    EffectAudioManager.playSound(EffectSound.Cat202CocoSound);
                    break;
                case 203:
                    EffectAudioManager.playSound(EffectSound.Cat203DaisySound);
                    break;
                case 204:
                    EffectAudioManager.playSound(EffectSound.Cat204CharlieSound);
                    break;
            }
        }
    }
}

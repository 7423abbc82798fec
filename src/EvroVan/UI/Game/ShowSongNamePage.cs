/*
 * Shows a song's name and artist. Both texts start fully transparent, then the page is passed to
 * FadeAll with 1 over one second; a second after that finishes, Hide passes it to FadeAll with 0,
 * runs the stored callback and removes the page.
 */
using DG.Tweening;
using Elvinex.UI;
using EvroVan.Manager.Audio;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Game
{
    public class ShowSongNamePage : WindowBase
    {
        private UnityAction callback;
        public Text nameText;
        public Text artistText;


        public void PlayNameTextAnim(SongVO songVo, UnityAction complete = null)
        {
            callback = complete;
            nameText.text = songVo.showName;
            artistText.text = songVo.showArtist;
            nameText.color = UIUtils.getTransparentColor(nameText.color, 0);
            artistText.color = UIUtils.getTransparentColor(artistText.color, 0);
            // Invoke finds Hide by its string name, so renaming Hide would stop the page from ever
            // closing without a compile error.
            UIUtils.FadeAll(transform, 1, 1, () => { Invoke("Hide", 1f); });
        }

        private void Hide()
        {
            UIUtils.FadeAll(transform, 0, 1, () =>
            {
                // The callback runs before Remove, while the page still exists.
                if (null != callback)
                {
                    callback();
                }
                Remove();
            });
        }
    }
}

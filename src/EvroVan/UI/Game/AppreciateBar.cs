/*
 * Bar shown in appreciate (auto-play) mode: the song's name, and back and next buttons whose
 * clicks it passes on to GameUI.
 */
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Game
{
    public class AppreciateBar : MonoBehaviour
    {
        public Text songName;
        public Button backBtn;
        public Button nextBtn;

        public UnityEvent clickBackBtn = new UnityEvent();
        public UnityEvent clickNextBtn = new UnityEvent();

        private void Start()
        {
            backBtn.onClick.AddListener(() => { clickBackBtn.Invoke(); });
            nextBtn.onClick.AddListener(() => { clickNextBtn.Invoke(); });
        }

        public void SetData(SongVO songVo)
        {
            songName.text = songVo.showName;
        }
    }
}

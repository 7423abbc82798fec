/*
 * One row of the cat list: the cat's name, picture and level, and whether it is in use or still
 * locked. A click opens CatDetailWindow and then hands it the row's cat through
 * onCatItemClickEvent (the window listens from its Awake).
 */
using Elvinex.UI.List;
using EvroVan.Manager;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Cat.Item
{
    public class CatItemClickEvent : UnityEvent<CatVo>
    { }

    public class CatListItemRender : ItemRendererBase
    {
        public static readonly CatItemClickEvent onCatItemClickEvent = new CatItemClickEvent();
        public Text catName;
        public Image catImage;
        public Text catLevel;
        public GameObject usingMark;
        public GameObject lockMark;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(BeClick);
        }

        public override void UpdateView()
        {
            var data = item.rowData as CatVo;
            catName.text = data.showName;
            catImage.sprite = data.previewImage;
            catLevel.text = "Lv" + data.level;
            usingMark.SetActive(data.isUsing);
            lockMark.SetActive(!data.isOwn);
        }

        public void BeClick()
        {
            WindowManager.Show("CatDetailWindow");
            onCatItemClickEvent.Invoke(item.rowData as CatVo);
        }
    }
}

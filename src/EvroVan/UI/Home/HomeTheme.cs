/*
 * Home scene. Start spawns the current cat's HomeCat prefab under catPos and subscribes to
 * CatManager.OnCatChange, so every cat change destroys the previous instance before spawning the
 * new one. The subscription is removed in OnDestroy, so a destroyed scene no longer receives
 * changes. A pointer click moves the hitFx particles to the raycast hit point in world space and
 * plays them.
 */
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvroVan.UI.Home
{
    public class HomeTheme : MonoBehaviour, IPointerClickHandler
    {
        public GameObject catPos;
        public ParticleSystem hitFx;
        private GameObject cat;

        void Start()
        {
            SetHomeCat(CatManager.CurrentCat);
            BindEvent();
            Init();
        }

        private void Init()
        {

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            hitFx.transform.position = eventData.pointerCurrentRaycast.worldPosition;
            hitFx.Play();
        }

        private void SetHomeCat(CatResource catResource)
        {
            if (cat != null)
            {
                Destroy(cat);
            }
            GameObject prefab = catResource.HomeCat;
            cat = GameObject.Instantiate(prefab, catPos.transform);
        }

        private void BindEvent()
        {
            CatManager.OnCatChange.AddListener(SetHomeCat);
        }

        void OnDestroy()
        {
            CatManager.OnCatChange.RemoveListener(SetHomeCat);
        }
    }

}

/*
 * Base view for one list row: it is bound to a ListItemBase, moves its RectTransform to the item's
 * position, and returns its GameObject to a shared pool when deactivated.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Elvinex.UI.List
{
	public abstract class ItemRendererBase : MonoBehaviour
	{
		public RectTransform rectTransform;

		[HideInInspector] public ListItemBase item;
		[HideInInspector] public List<GameObject> pool;

		public virtual void UpdateView()
		{
		}

		public virtual void UpdatePosition(Vector2 pos, bool animation)
		{
			// Finishing any running tween first keeps two moves from fighting.
			rectTransform.DOKill(true);
			if (animation)
				rectTransform.DOAnchorPos(pos, 0.3f);
			else
				rectTransform.anchoredPosition = pos;
		}

		public virtual void TransIn(TweenCallback complete = null)
		{
			rectTransform.anchoredPosition = item.position;
			if (complete != null)
				complete();
		}

		public virtual void TransOut(TweenCallback complete = null)
		{
			if (complete != null)
				complete();
			gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			// Only deactivating the object itself returns it to the pool, not hiding a parent.
			if (!gameObject.activeSelf)
				pool.Add(gameObject);
		}
	}
}

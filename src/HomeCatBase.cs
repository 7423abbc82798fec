/*
 * A home-screen object receives pointer-down events but does nothing with them, and its Start is
 * empty.
 */
using System;
using DG.Tweening;
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class HomeCatBase : MonoBehaviour, IPointerDownHandler {

    public void OnPointerDown(PointerEventData eventData)
    {
    }

	void Start () {
		
	}
}

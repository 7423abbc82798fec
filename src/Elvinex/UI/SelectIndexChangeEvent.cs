/*
 * Defines a UnityEvent type carrying an integer index, used as FastListBase's selection-change
 * event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinex.UI
{
    public class SelectIndexChangeEvent : UnityEvent<int> { };
}

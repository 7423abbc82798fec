/*
 * Unity event type that carries the clicked toggle button to its listeners.
 */
using UnityEngine.Events;

namespace Elvinex.UI.PageSwitcher
{
	public class ToggleButtonEvent : UnityEvent<ToggleButton>
{
}
}

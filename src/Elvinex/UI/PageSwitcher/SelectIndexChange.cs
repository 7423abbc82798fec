/*
 * Unity event type that carries a selected index to its listeners.
 */
using UnityEngine.Events;

namespace Elvinex.UI.PageSwitcher
{
	public class SelectIndexChange : UnityEvent<int>
	{
	}
}

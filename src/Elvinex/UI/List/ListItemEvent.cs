/*
 * Unity event type that carries a list item to its listeners.
 */
using UnityEngine.Events;

namespace Elvinex.UI.List
{
	public class ListItemEvent : UnityEvent<ListItemBase>
	{
	}
}

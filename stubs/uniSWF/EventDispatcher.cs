// Stand-in for uniSWF (pumpkin.events): listeners by event type, called in the order they were added.
using System.Collections.Generic;

namespace pumpkin.events
{
	public class EventDispatcher
	{
		public delegate void EventCallback(CEvent e);

		private Dictionary<string, List<EventCallback>> listeners = new Dictionary<string, List<EventCallback>>();

		public void addEventListener(string type, EventCallback listener)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<EventCallback>();
				listeners[type] = list;
			}
			// as in Flash, the same listener is kept once per type
			if (!list.Contains(listener))
				list.Add(listener);
		}

		public void removeEventListener(string type, EventCallback listener)
		{
			List<EventCallback> list;
			if (listeners.TryGetValue(type, out list))
				list.Remove(listener);
		}

		public void removeAllEventListeners(string type)
		{
			listeners.Remove(type);
		}

		public bool hasEventListener(string type)
		{
			List<EventCallback> list;
			return listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		public void dispatchEvent(CEvent e)
		{
			if (e.target == null)
				e.target = this;
			e.currentTarget = this;

			List<EventCallback> list;
			if (listeners.TryGetValue(e.type, out list))
			{
				foreach (EventCallback listener in list.ToArray())
					listener(e);
			}
		}
	}
}

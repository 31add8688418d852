// Stand-in for uniSWF (pumpkin.display): the stage the overlay camera shows, with a click and a text dump for the host.
using System.Collections.Generic;
using System.Text;
using pumpkin.events;

namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
		// Moves every playing clip on the stage on by dt (frame scripts).
		internal void Advance(float dt)
		{
			List<MovieClip> clips = new List<MovieClip>();
			Collect(this, clips);
			foreach (MovieClip mc in clips)
			{
				// a frame script may have taken it off the stage
				if (mc.IsOn(this))
					mc.Advance(dt);
			}
		}

		private static void Collect(DisplayObjectContainer container, List<MovieClip> clips)
		{
			foreach (DisplayObject child in container.children)
			{
				MovieClip mc = child as MovieClip;
				if (mc != null)
				{
					clips.Add(mc);
					Collect(mc, clips);
				}
			}
		}

		// The mouse goes over the visible clip of that name, presses, releases and leaves it.
		// Of clips with the same name, the one drawn on top is hit. False when none is visible.
		public bool Click(string name)
		{
			MovieClip mc = FindVisible(this, name);
			if (mc == null)
				return false;

			string[] types = { MouseEvent.MOUSE_ENTER, MouseEvent.MOUSE_DOWN, MouseEvent.MOUSE_UP, MouseEvent.CLICK, MouseEvent.MOUSE_LEAVE };
			foreach (string type in types)
			{
				// a handler may have taken it off the stage
				if (!mc.IsOn(this))
					break;

				List<DisplayObject> path = new List<DisplayObject>();
				for (DisplayObject d = mc; d != null; d = d.parent)
					path.Add(d);

				// bubbles from the clip up to the stage
				MouseEvent e = new MouseEvent(type);
				e.target = mc;
				foreach (DisplayObject d in path)
					d.dispatchEvent(e);
			}
			return true;
		}

		private static MovieClip FindVisible(DisplayObjectContainer container, string name)
		{
			for (int i = container.children.Count - 1; i >= 0; i--)
			{
				MovieClip mc = container.children[i] as MovieClip;
				if (mc == null || !mc.visible)
					continue;

				MovieClip found = FindVisible(mc, name);
				if (found != null)
					return found;
				if (mc.name == name)
					return mc;
			}
			return null;
		}

		// What is visible, one object a line, children indented: clips with their frame, text fields with their text.
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();
			foreach (DisplayObject child in children)
				child.Dump(sb, "");
			return sb.ToString();
		}
	}
}

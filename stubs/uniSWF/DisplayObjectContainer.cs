// Stand-in for uniSWF (pumpkin.display): a display list; later children are drawn over earlier ones.
using System;
using System.Collections.Generic;

namespace pumpkin.display
{
	public class DisplayObjectContainer : DisplayObject
	{
		public bool mouseChildrenEnabled = true;

		internal List<DisplayObject> children = new List<DisplayObject>();

		public void addChild(DisplayObject child)
		{
			addChildAt(child, children.Count);
		}

		public void addChildAt(DisplayObject child, int index)
		{
			if (child.parent != null)
				child.parent.removeChild(child);
			// the art-less clip may hold fewer children than the real one
			children.Insert(Math.Min(index, children.Count), child);
			child.parent = this;
		}

		public void removeChild(DisplayObject child)
		{
			if (child == null || child.parent != this)
				return;
			children.Remove(child);
			child.parent = null;
		}
	}
}

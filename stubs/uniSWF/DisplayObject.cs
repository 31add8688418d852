// Stand-in for uniSWF (pumpkin.display): a display object without art; nothing is drawn.
using System.Text;
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name;
		public float x;
		public float y;
		public float width;
		public float height;
		public float scaleX = 1;
		public float scaleY = 1;
		public float alpha = 1;
		public bool visible = true;
		public object userData;

		public DisplayObjectContainer parent { get; internal set; }

		internal bool IsOn(Stage stage)
		{
			DisplayObject d = this;
			while (d.parent != null)
				d = d.parent;
			return d == stage;
		}

		// Writes the lines Stage.Dump shows for this object (nothing when it is not visible).
		internal virtual void Dump(StringBuilder sb, string indent)
		{
		}
	}
}

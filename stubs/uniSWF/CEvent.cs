// Stand-in for uniSWF (pumpkin.events): the events its display objects send.
namespace pumpkin.events
{
	public class CEvent
	{
		public string type;
		public object target;
		public object currentTarget;

		public CEvent(string type)
		{
			this.type = type;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type) : base(type)
		{
		}
	}
}

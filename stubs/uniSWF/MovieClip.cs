// Stand-in for uniSWF (pumpkin.display): a movie clip without SWF art; children, frames and frame scripts only.
using System.Collections.Generic;
using System.Text;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;

namespace pumpkin.display
{
	public class MovieClip : DisplayObjectContainer
	{
		// Game time a playing clip takes to reach the next frame that has a frame script.
		public static float FrameScriptDelay = 0.8f;

		private class FrameScript
		{
			public object frame;
			public EventDispatcher.EventCallback callback;
		}

		private string symbol;
		private object frame;	// the current frame: its label (string) or its number (int)
		private bool playing;
		private float elapsed;
		private List<FrameScript> scripts = new List<FrameScript>();

		public MovieClip(string symbolPath)
		{
			symbol = SwfSymbol.ClassName(symbolPath);
		}

		private MovieClip()
		{
		}

		// No art: a named child is made on first use and kept in the display list.
		public T getChildByName<T>(string name) where T : DisplayObject
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == name)
					return child as T;
			}

			DisplayObject made = typeof(T) == typeof(TextField) ? (DisplayObject)new TextField() : new MovieClip();
			made.name = name;
			addChild(made);
			return made as T;
		}

		public void gotoAndStop(string label) { GoTo(label, false); }
		public void gotoAndStop(int frameNumber) { GoTo(frameNumber, false); }
		public void gotoAndPlay(string label) { GoTo(label, true); }
		public void gotoAndPlay(int frameNumber) { GoTo(frameNumber, true); }

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		// A frame keeps one script: adding another replaces it.
		public void addFrameScript(string label, EventDispatcher.EventCallback callback) { AddScript(label, callback); }

		private void AddScript(object at, EventDispatcher.EventCallback callback)
		{
			FrameScript script = scripts.Find(s => s.frame.Equals(at));
			if (script == null)
			{
				script = new FrameScript();
				script.frame = at;
				scripts.Add(script);
			}
			script.callback = callback;
		}

		private void GoTo(object at, bool play)
		{
			bool entered = !at.Equals(frame);
			frame = at;
			playing = play;
			elapsed = 0;
			// as in Flash, entering a frame runs its script
			if (entered)
			{
				FrameScript script = scripts.Find(s => s.frame.Equals(at));
				if (script != null)
					Run(script);
			}
		}

		private void Run(FrameScript script)
		{
			CEvent e = new CEvent(script.frame.ToString());
			e.target = this;
			e.currentTarget = this;
			script.callback(e);
		}

		// With no art, a playing clip goes through the frames that have scripts, in the order they were added,
		// from the one after the current frame, reaching one every FrameScriptDelay.
		internal void Advance(float dt)
		{
			int next = scripts.FindIndex(s => s.frame.Equals(frame)) + 1;
			if (!playing || next >= scripts.Count)
				return;

			elapsed += dt;
			if (elapsed < FrameScriptDelay)
				return;

			elapsed = 0;
			frame = scripts[next].frame;
			Run(scripts[next]);
		}

		internal override void Dump(StringBuilder sb, string indent)
		{
			if (!visible)
				return;

			StringBuilder inner = new StringBuilder();
			foreach (DisplayObject child in children)
				child.Dump(inner, indent + "  ");

			bool named = !string.IsNullOrEmpty(name);
			if (!named && inner.Length == 0)
				return;

			sb.Append(indent).Append(named ? name : "<" + symbol + ">");
			if (frame != null)
				sb.Append(" [").Append(frame).Append("]");
			if (scaleX != 1)
				sb.Append(" scaleX=").Append(scaleX.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			sb.AppendLine();
			sb.Append(inner);
		}
	}
}

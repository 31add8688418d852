// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Animation clips as named timers.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, ClampForever = 8 }

	// No art exists: a clip is a name, a length in seconds and a wrap mode.
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;

		public AnimationClip(string name, float length, WrapMode wrapMode)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
		}
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1f;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;

		// Past 1 for a clip held on its last frame; setting it seeks.
		public float normalizedTime
		{
			get { return clip.length > 0f ? time / clip.length : 0f; }
			set { time = value * clip.length; }
		}

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			this.clip = clip;
			this.name = name;
			this.wrapMode = wrapMode;
		}

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

		internal void Halt()
		{
			enabled = false;
			time = 0f;
		}
	}

	// Play stops and rewinds the other states of the layer; a playing state is not rewound.
	// Loop clips wrap, Once clips stop at their end, ClampForever clips hold their last frame.
	public class Animation : Behaviour
	{
		// Length of the placeholder clips made by AutoCreateClips.
		public static float DefaultClipLength = 1f;

		// When set, an unknown clip name asked by the indexer or Play gets a blank placeholder clip.
		public bool AutoCreateClips;

		public AnimationClip clip;

		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] { get { return GetState(name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState(clip, newName, clip.wrapMode);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			return states.TryGetValue(name, out s) && s.enabled;
		}

		public bool Play()
		{
			if (clip == null)
				return false;
			if (!states.ContainsKey(clip.name))
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string name)
		{
			AnimationState state = GetState(name);
			if (state == null)
			{
				Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in states.Values)
				if (s != state && s.layer == state.layer)
					s.Halt();
			state.enabled = true;
			return true;
		}

		// No blending: the fade is immediate.
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name) { Play(name); }

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
				s.Halt();
		}

		AnimationState GetState(string name)
		{
			AnimationState s;
			if (states.TryGetValue(name, out s))
				return s;
			if (!AutoCreateClips)
				return null;
			AddClip(new AnimationClip(name, DefaultClipLength, LoopsByName(name) ? WrapMode.Loop : WrapMode.ClampForever), name);
			return states[name];
		}

		// Idle, run and loop clips of the rigs cycle; "...ToIdle", "...ToLoop" and "GirlGrabbed" are one-shot clips.
		static bool LoopsByName(string name)
		{
			if (name.EndsWith("ToLoop"))
				return false;
			if (name.EndsWith("Idle"))
				return !name.EndsWith("ToIdle");
			return name == "Grabbed" || name.EndsWith("Loop") || name.EndsWith("Run") || name.EndsWith("Running") || name.EndsWith("Walk");
		}

		internal override void EngineUpdate(float dt)
		{
			if (!enabled)
				return;
			foreach (AnimationState s in states.Values)
			{
				if (!s.enabled)
					continue;
				s.time += dt * s.speed;
				float len = s.clip.length;
				if (s.wrapMode == WrapMode.Loop)
				{
					if (len > 0f)
						s.time = Mathf.Repeat(s.time, len);
				}
				else if (s.wrapMode == WrapMode.Once && s.time >= len)
					s.Halt();
			}
		}

		protected internal override void AfterClone()
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in states)
				copy[kv.Key] = kv.Value.Copy();
			states = copy;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Keyed curves evaluated over time.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}

	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Clamped at both ends; straight lines between keys.
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			int last = keys.Length - 1;
			if (time >= keys[last].time)
				return keys[last].value;
			int i = 0;
			while (time >= keys[i + 1].time)
				i++;
			Keyframe k0 = keys[i], k1 = keys[i + 1];
			float s = (time - k0.time) / (k1.time - k0.time);
			return k0.value + (k1.value - k0.value) * s;
		}
	}
}

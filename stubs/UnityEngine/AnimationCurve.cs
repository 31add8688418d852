// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Keyed curves evaluated over time.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value;
		float inTan, outTan;
		internal bool hasTangents;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTan = outTan = 0f;
			hasTangents = false;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			inTan = inTangent;
			outTan = outTangent;
			hasTangents = true;
		}

		public float inTangent { get { return inTan; } set { inTan = value; hasTangents = true; } }
		public float outTangent { get { return outTan; } set { outTan = value; hasTangents = true; } }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Clamped at both ends; Hermite between keys with tangents, straight lines between keys without.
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
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			if (!k0.hasTangents && !k1.hasTangents)
				return k0.value + (k1.value - k0.value) * s;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}

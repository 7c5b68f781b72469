// Stand-in for UnityEngine.AnimationCurve (Unity engine): keyframed curve evaluated with cubic Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { SetKeys(keys); }

		// Assigning keys replaces them (sorted by time) as Unity does; reading returns a copy.
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set { SetKeys(value); }
		}

		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		void SetKeys(Keyframe[] keys)
		{
			m_Keys = new List<Keyframe>();
			if (keys != null) m_Keys.AddRange(keys);
			m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
		}

		// Outside the keys the curve is clamped to the first/last value (Unity's default ClampForever wrap).
		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0) return 0f;
			if (count == 1) return m_Keys[0].value;
			Keyframe first = m_Keys[0];
			Keyframe last = m_Keys[count - 1];
			if (float.IsNaN(time)) return float.NaN;
			if (time <= first.time) return first.value;
			if (time >= last.time) return last.value;

			int hi = 1;
			while (hi < count - 1 && m_Keys[hi].time < time) hi++;
			Keyframe k0 = m_Keys[hi - 1];
			Keyframe k1 = m_Keys[hi];
			return HermiteInterpolate(time, k0, k1);
		}

		static float HermiteInterpolate(float time, Keyframe k0, Keyframe k1)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			// An infinite tangent makes the segment a step (Unity's "Constant" tangent mode).
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}

		public override bool Equals(object o) { return Equals(o as AnimationCurve); }
		public bool Equals(AnimationCurve other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (ReferenceEquals(this, other)) return true;
			if (m_Keys.Count != other.m_Keys.Count) return false;
			for (int i = 0; i < m_Keys.Count; i++)
			{
				Keyframe a = m_Keys[i], b = other.m_Keys[i];
				if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent) return false;
			}
			return true;
		}
		public override int GetHashCode() { return m_Keys.Count; }
	}
}

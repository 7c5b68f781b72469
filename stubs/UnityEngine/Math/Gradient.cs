// Stand-in for UnityEngine.Gradient (Unity engine): colour and alpha keys evaluated over [0, 1].
using System;

namespace UnityEngine
{
	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public class Gradient : IEquatable<Gradient>
	{
		GradientColorKey[] m_ColorKeys;
		GradientAlphaKey[] m_AlphaKeys;

		// A new Gradient is opaque white, as in Unity.
		public Gradient()
		{
			m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		public GradientMode mode { get; set; }

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set { m_ColorKeys = Sorted(value); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set { m_AlphaKeys = Sorted(value); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		static GradientColorKey[] Sorted(GradientColorKey[] keys)
		{
			GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
			Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
			return copy;
		}

		static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
			Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
			return copy;
		}

		public Color Evaluate(float time)
		{
			time = Mathf.Clamp01(time);
			Color c = EvaluateColor(time);
			c.a = EvaluateAlpha(time);
			return c;
		}

		Color EvaluateColor(float time)
		{
			GradientColorKey[] k = m_ColorKeys;
			if (k.Length == 0) return Color.white;
			if (time <= k[0].time) return k[0].color;
			for (int i = 1; i < k.Length; i++)
			{
				if (time <= k[i].time)
				{
					if (mode == GradientMode.Fixed) return k[i].color;
					float span = k[i].time - k[i - 1].time;
					float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
					return Color.LerpUnclamped(k[i - 1].color, k[i].color, t);
				}
			}
			return k[k.Length - 1].color;
		}

		float EvaluateAlpha(float time)
		{
			GradientAlphaKey[] k = m_AlphaKeys;
			if (k.Length == 0) return 1f;
			if (time <= k[0].time) return k[0].alpha;
			for (int i = 1; i < k.Length; i++)
			{
				if (time <= k[i].time)
				{
					if (mode == GradientMode.Fixed) return k[i].alpha;
					float span = k[i].time - k[i - 1].time;
					float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
					return Mathf.LerpUnclamped(k[i - 1].alpha, k[i].alpha, t);
				}
			}
			return k[k.Length - 1].alpha;
		}

		public override bool Equals(object o) { return Equals(o as Gradient); }
		public bool Equals(Gradient other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (ReferenceEquals(this, other)) return true;
			if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
			for (int i = 0; i < m_ColorKeys.Length; i++)
				if (m_ColorKeys[i].time != other.m_ColorKeys[i].time || !m_ColorKeys[i].color.Equals(other.m_ColorKeys[i].color)) return false;
			for (int i = 0; i < m_AlphaKeys.Length; i++)
				if (m_AlphaKeys[i].time != other.m_AlphaKeys[i].time || m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha) return false;
			return true;
		}
		public override int GetHashCode() { return m_ColorKeys.Length ^ (m_AlphaKeys.Length << 4); }
	}
}

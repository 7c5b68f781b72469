// Stand-in for UnityEngine.ParticleSystem.MinMaxCurve and MinMaxGradient (Unity engine): a constant, curve, or range.
namespace UnityEngine
{
	public sealed partial class ParticleSystem
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				constantMin = constantMax = constant;
				curveMultiplier = 1f;
				curveMin = curveMax = null;
			}

			public MinMaxCurve(float min, float max)
			{
				mode = ParticleSystemCurveMode.TwoConstants;
				constantMin = min;
				constantMax = max;
				curveMultiplier = 1f;
				curveMin = curveMax = null;
			}

			public MinMaxCurve(float multiplier, AnimationCurve curve)
			{
				mode = ParticleSystemCurveMode.Curve;
				constantMin = constantMax = 0f;
				curveMultiplier = multiplier;
				curveMin = null;
				curveMax = curve;
			}

			public ParticleSystemCurveMode mode { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float constant { get { return constantMax; } set { constantMax = value; } }
			public float curveMultiplier { get; set; }
			public AnimationCurve curveMin { get; set; }
			public AnimationCurve curveMax { get; set; }
			public AnimationCurve curve { get { return curveMax; } set { curveMax = value; } }

			public float Evaluate(float time) { return Evaluate(time, 1f); }

			public float Evaluate(float time, float lerpFactor)
			{
				switch (mode)
				{
					case ParticleSystemCurveMode.Constant: return constantMax;
					case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
					case ParticleSystemCurveMode.Curve: return curveMax == null ? 0f : curveMax.Evaluate(time) * curveMultiplier;
					default:
						float a = curveMin == null ? 0f : curveMin.Evaluate(time);
						float b = curveMax == null ? 0f : curveMax.Evaluate(time);
						return Mathf.Lerp(a, b, lerpFactor) * curveMultiplier;
				}
			}

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				colorMin = colorMax = color;
				gradientMin = gradientMax = null;
			}

			public MinMaxGradient(Color min, Color max)
			{
				mode = ParticleSystemGradientMode.TwoColors;
				colorMin = min;
				colorMax = max;
				gradientMin = gradientMax = null;
			}

			public MinMaxGradient(Gradient gradient)
			{
				mode = ParticleSystemGradientMode.Gradient;
				colorMin = colorMax = Color.white;
				gradientMin = null;
				gradientMax = gradient;
			}

			public ParticleSystemGradientMode mode { get; set; }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }
			public Color color { get { return colorMax; } set { colorMax = value; } }
			public Gradient gradientMin { get; set; }
			public Gradient gradientMax { get; set; }
			public Gradient gradient { get { return gradientMax; } set { gradientMax = value; } }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
			public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
		}
	}
}

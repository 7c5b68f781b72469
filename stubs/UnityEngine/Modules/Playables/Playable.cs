// Stand-in for UnityEngine.Playables.Playable (Unity engine): a node of a playable graph with weighted inputs.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
	public struct Playable
	{
		internal readonly PlayableNode Node;

		internal Playable(PlayableNode node) { Node = node; }

		public static Playable Null { get { return new Playable(null); } }

		public bool IsNull() { return Node == null; }
		public bool IsValid() { return Node != null; }

		public PlayableGraph GetGraph() { return Node != null ? Node.Graph : default(PlayableGraph); }
		public int GetInputCount() { return Node != null ? Node.Inputs.Count : 0; }

		public void SetInputCount(int value)
		{
			if (Node == null)
				return;
			while (Node.Inputs.Count < value)
			{
				Node.Inputs.Add(null);
				Node.Weights.Add(0f);
			}
			if (Node.Inputs.Count > value)
			{
				Node.Inputs.RemoveRange(value, Node.Inputs.Count - value);
				Node.Weights.RemoveRange(value, Node.Weights.Count - value);
			}
		}

		public Playable GetInput(int inputPort)
		{
			if (Node == null || inputPort < 0 || inputPort >= Node.Inputs.Count)
				return Null;
			return new Playable(Node.Inputs[inputPort]);
		}

		public float GetInputWeight(int inputIndex)
		{
			if (Node == null || inputIndex < 0 || inputIndex >= Node.Weights.Count)
				return 0f;
			return Node.Weights[inputIndex];
		}

		public void SetInputWeight(int inputIndex, float weight)
		{
			if (Node != null && inputIndex >= 0 && inputIndex < Node.Weights.Count)
				Node.Weights[inputIndex] = weight;
		}

		public double GetTime() { return Node != null ? Node.Time : 0.0; }
		public void SetTime(double value) { if (Node != null) Node.Time = value; }
		public double GetDuration() { return Node != null ? Node.Duration : 0.0; }
		public void SetDuration(double value) { if (Node != null) Node.Duration = value; }

		public static bool operator ==(Playable a, Playable b) { return a.Node == b.Node; }
		public static bool operator !=(Playable a, Playable b) { return a.Node != b.Node; }
		public override bool Equals(object obj) { return obj is Playable && ((Playable)obj).Node == Node; }
		public override int GetHashCode() { return Node != null ? Node.GetHashCode() : 0; }
	}

	internal sealed class PlayableNode
	{
		public PlayableGraph Graph;
		public readonly List<PlayableNode> Inputs = new List<PlayableNode>();
		public readonly List<float> Weights = new List<float>();
		public object Behaviour;
		public double Time;
		public double Duration = double.MaxValue;
	}
}

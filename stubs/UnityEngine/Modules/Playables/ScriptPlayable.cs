// Stand-in for UnityEngine.Playables.ScriptPlayable<T> (Unity engine): a playable driven by a PlayableBehaviour.
using System.Reflection;

namespace UnityEngine.Playables
{
	public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
	{
		private readonly PlayableNode _node;

		private ScriptPlayable(PlayableNode node) { _node = node; }

		public static ScriptPlayable<T> Null { get { return new ScriptPlayable<T>(null); } }

		public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
		{
			return Create(graph, new T(), inputCount, false);
		}

		// Unity copies the template (as its serializer would) for each playable it makes.
		public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
		{
			return Create(graph, template == null ? new T() : Clone(template), inputCount, true);
		}

		private static ScriptPlayable<T> Create(PlayableGraph graph, T behaviour, int inputCount, bool fromTemplate)
		{
			var node = new PlayableNode();
			node.Graph = graph;
			node.Behaviour = behaviour;
			var playable = new Playable(node);
			playable.SetInputCount(inputCount);
			behaviour.OnPlayableCreate(playable);
			return new ScriptPlayable<T>(node);
		}

		private static T Clone(T template)
		{
			MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return (T)clone.Invoke(template, null);
		}

		public T GetBehaviour() { return _node != null ? _node.Behaviour as T : null; }

		public bool IsNull() { return _node == null; }
		public bool IsValid() { return _node != null; }
		public int GetInputCount() { return ((Playable)this).GetInputCount(); }
		public Playable GetInput(int inputPort) { return ((Playable)this).GetInput(inputPort); }
		public float GetInputWeight(int inputIndex) { return ((Playable)this).GetInputWeight(inputIndex); }
		public void SetInputWeight(int inputIndex, float weight) { ((Playable)this).SetInputWeight(inputIndex, weight); }

		public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable._node); }

		public static explicit operator ScriptPlayable<T>(Playable playable)
		{
			if (playable.Node != null && playable.Node.Behaviour != null && !(playable.Node.Behaviour is T))
				throw new System.InvalidCastException("Can't cast Playable to ScriptPlayable<" + typeof(T).Name + ">");
			return new ScriptPlayable<T>(playable.Node);
		}
	}
}

// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a loaded scene (name, build index).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;
		readonly int m_BuildIndex;

		internal Scene(string name, int buildIndex)
		{
			m_Name = name;
			m_BuildIndex = buildIndex;
		}

		public string name { get { return m_Name ?? ""; } }
		public int buildIndex { get { return m_Name == null ? -1 : m_BuildIndex; } }
		public bool isLoaded { get { return m_Name != null; } }
		public bool IsValid() { return m_Name != null; }

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Name == rhs.m_Name; }
		public static bool operator !=(Scene lhs, Scene rhs) { return !(lhs == rhs); }
		public override bool Equals(object other) { return other is Scene s && s == this; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}
}

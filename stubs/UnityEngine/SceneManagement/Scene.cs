// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a loaded scene (name, build index, roots).
using System.Collections.Generic;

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
		public string path { get { return m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity"; } }
		public bool isLoaded { get { return m_Name != null; } }
		public bool IsValid() { return m_Name != null; }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public int handle { get { return m_Name == null ? 0 : m_Name.GetHashCode(); } }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			if (m_Name == null) return list.ToArray();
			foreach (GameObject go in StandIn.Engine.s_Roots)
				if (!go.m_Destroyed && go.m_DontDestroyOnLoad == (m_Name == "DontDestroyOnLoad")) list.Add(go);
			return list.ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Name == rhs.m_Name; }
		public static bool operator !=(Scene lhs, Scene rhs) { return !(lhs == rhs); }
		public override bool Equals(object other) { return other is Scene s && s == this; }
		public override int GetHashCode() { return handle; }
	}
}

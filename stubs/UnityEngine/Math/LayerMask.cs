// Stand-in for UnityEngine.LayerMask (Unity engine): layer bit mask and the project's layer name table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		static readonly object s_Lock = new object();
		// Unity's built-in layers; the project's user layers (8..31, from its TagManager settings, which are
		// not part of the sources) are assigned on first use of their name, in order, so names stay stable.
		static readonly string[] s_Names = CreateBuiltIn();

		static string[] CreateBuiltIn()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Lock)
			{
				for (int i = 0; i < 32; i++)
					if (s_Names[i] == layerName) return i;
				for (int i = 8; i < 32; i++)
				{
					if (s_Names[i] == null)
					{
						s_Names[i] = layerName;
						return i;
					}
				}
				return -1;
			}
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer > 31) return "";
			lock (s_Lock)
			{
				return s_Names[layer] ?? "";
			}
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException("layerNames");
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}

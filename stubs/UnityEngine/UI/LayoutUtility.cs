// Stand-in for UnityEngine.UI.LayoutUtility (Unity engine): reads an element's layout sizes from its ILayoutElement components.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
		}

		public static float GetMinWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minWidth, 0);
		}

		public static float GetPreferredWidth(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
		}

		public static float GetFlexibleWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleWidth, 0);
		}

		public static float GetMinHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minHeight, 0);
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
		}

		public static float GetFlexibleHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleHeight, 0);
		}

		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
		{
			ILayoutElement dummy;
			return GetLayoutProperty(rect, property, defaultValue, out dummy);
		}

		// As Unity: among enabled layout elements, the highest layoutPriority wins, then the largest value; negative values are ignored.
		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
		{
			source = null;
			if (rect == null)
				return 0;
			float min = defaultValue;
			int maxPriority = Int32.MinValue;
			foreach (Component component in rect.GetComponents<Component>())
			{
				var layoutComp = component as ILayoutElement;
				if (layoutComp == null)
					continue;
				var behaviour = component as Behaviour;
				if (behaviour != null && !(behaviour.enabled && behaviour.gameObject.activeInHierarchy))
					continue;
				int priority = layoutComp.layoutPriority;
				if (priority < maxPriority)
					continue;
				float prop = property(layoutComp);
				if (prop < 0)
					continue;
				if (priority > maxPriority)
				{
					min = prop;
					maxPriority = priority;
					source = layoutComp;
				}
				else if (prop > min)
				{
					min = prop;
					source = layoutComp;
				}
			}
			return min;
		}
	}
}

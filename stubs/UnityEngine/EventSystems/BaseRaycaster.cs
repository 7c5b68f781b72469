// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity engine): base of the modules that find what a pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority
		{
			get { return int.MinValue; }
		}

		public virtual int renderOrderPriority
		{
			get { return int.MinValue; }
		}

		public override string ToString()
		{
			return "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority
				+ "\nrenderOrderPriority: " + renderOrderPriority;
		}
	}
}

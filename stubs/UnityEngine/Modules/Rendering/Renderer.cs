// Stand-in for UnityEngine.Renderer (Unity engine): draws nothing; keeps its materials (".material(s)" gives this
// renderer its own copies, as Unity does), sorting and visibility; bounds sit at the transform's position.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] _sharedMaterials;
		[NonSerialized] private bool _instanced;
		private bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isVisible { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		// A renderer starts with one slot holding Unity's default material.
		private Material[] Slots
		{
			get
			{
				if (_sharedMaterials == null)
					_sharedMaterials = new[] { Material.CreateDefault() };
				return _sharedMaterials;
			}
		}

		public Material sharedMaterial
		{
			get { return Slots.Length > 0 ? Slots[0] : null; }
			set
			{
				if (Slots.Length == 0)
					_sharedMaterials = new Material[1];
				_sharedMaterials[0] = value;
				_instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Slots.Clone(); }
			set
			{
				_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				_instanced = false;
			}
		}

		public Material material
		{
			get
			{
				Instantiate();
				return Slots.Length > 0 ? Slots[0] : null;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Instantiate();
				return (Material[])Slots.Clone();
			}
			set { sharedMaterials = value; }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties != null)
				properties.CopyFrom(_block);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			_block = new MaterialPropertyBlock();
			if (properties != null)
				_block.CopyFrom(properties);
		}

		private MaterialPropertyBlock _block = new MaterialPropertyBlock();

		// The first access to .material/.materials replaces the shared materials by this renderer's own copies.
		private void Instantiate()
		{
			if (_instanced)
				return;
			// A new array: a copied renderer may share the old one.
			Material[] slots = (Material[])Slots.Clone();
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i] != null)
				{
					var copy = new Material(slots[i]);
					copy.name = slots[i].name + " (Instance)";
					slots[i] = copy;
				}
			}
			_sharedMaterials = slots;
			_instanced = true;
		}
	}
}

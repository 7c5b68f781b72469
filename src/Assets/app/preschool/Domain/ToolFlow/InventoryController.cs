using System.Collections.Generic;

namespace Dramevio.PreSchool
{
    /// <summary>The tools in the inventory; a locked tool stays still while the others may be dragged.</summary>
    public class InventoryController : UnitySingleton<InventoryController>
    {
        private readonly List<InventoryTool> _items = new List<InventoryTool>();
        private readonly HashSet<InventoryTool> _locked = new HashSet<InventoryTool>();
        private bool _userInteractionEnabled = true;

        public List<InventoryTool> Items
        {
            get { return _items; }
        }

        public bool UserInteractionEnabled
        {
            get { return _userInteractionEnabled; }
            set
            {
                _userInteractionEnabled = value;
                Refresh();
            }
        }

        public void AddTool(InventoryTool tool)
        {
            if (!_items.Contains(tool))
                _items.Add(tool);
            Refresh();
        }

        public void RemoveTool(InventoryTool tool)
        {
            _items.Remove(tool);
            _locked.Remove(tool);
        }

        public void LockTool(InventoryTool tool)
        {
            _locked.Add(tool);
            Refresh();
        }

        public void UnlockAllTools()
        {
            _locked.Clear();
            Refresh();
        }

        private void Refresh()
        {
            foreach (var tool in _items)
                tool.UserInteractionEnabled = _userInteractionEnabled && !_locked.Contains(tool);
        }
    }
}

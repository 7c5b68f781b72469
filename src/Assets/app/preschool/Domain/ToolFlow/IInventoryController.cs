/*
 * Exposes the inventory's tool list and raises events when a tool is grabbed, applied to an
 * object, dropped, added or removed, and when it moves back or forward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Dramevio.PreSchool
{
    public interface IInventoryController
    {
        event Action<InventoryTool> ToolGrabbed ;
        event Action<InventoryTool, GameObject> ToolApplied ;
        event Action<InventoryTool> ToolDropped ;
        event Action<InventoryTool> ToolAdded ;
        event Action<InventoryTool> ToolRemoved ;
        event Action MovedBack ;
        event Action MovedForward ;
        List<InventoryTool> Items { get; }
    }
}

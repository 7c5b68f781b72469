namespace Dramevio.PreSchool
{
    /// <summary>A tool of the lesson inventory, dragged onto its apply zone.</summary>
    public class InventoryTool : AlwaysTopDraggable
    {
    }
}

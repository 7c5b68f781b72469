/*
 * Contract for locking and unlocking inventory tools one at a time, all at once, or all but one.
 */
namespace Dramevio.PreSchool
{
    public interface IInventoryLock
    {
        void LockTool(InventoryTool tool);

        void UnlockTool(InventoryTool tool);

        void LockAllTools();

        void UnlockAllTools();

        void LockAllToolsExceptOne(InventoryTool noneLockedTool);

        bool IsToolLocked(InventoryTool tool);
    }
}

/*
 * Kinds of collection change: add, remove, replace, move or reset.
 */
namespace PlatformSupport.Collections.Specialized
{
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Move,
        Reset,
    }
}

/*
 * Lets a collection announce changes through one CollectionChanged event.
 */
namespace PlatformSupport.Collections.Specialized
{
    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}

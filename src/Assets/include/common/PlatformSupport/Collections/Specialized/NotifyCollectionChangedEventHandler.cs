/*
 * Signature for collection-change listeners, taking the sender and the change arguments.
 */
using System.Collections.Specialized;

namespace PlatformSupport.Collections.Specialized
{
    public delegate void NotifyCollectionChangedEventHandler(
             object sender, NotifyCollectionChangedEventArgs e);
}

/*
 * Declares event delegates, interfaces and an action enum for announcing that a collection or
 * property is about to change or has changed.
 */
using System.Security.Permissions;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    internal delegate void ArgumentEventHandler<T>(object sender, ArgumentEventArgs<T> e);

    internal delegate void CollectionChangingEventHandler(object sender, CollectionChangingEventArgs e);

    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }

    internal interface INotifyCollectionChanging
    {
        event CollectionChangingEventHandler CollectionChanging;
    }

    internal interface INotifyPropertyChanging
    {
        event PropertyChangingEventHandler PropertyChanging;
    }

    /// <summary>
    /// Names the kind of collection change an event reports; Add has value 0 and is therefore the
    /// default.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Move,
        Reset
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

    /// <summary>
    /// HostProtection with SharedState marks this delegate as touching shared state for hosts that
    /// enforce host protection.
    /// </summary>
    [HostProtection(SecurityAction.LinkDemand, SharedState = true)]
    internal delegate void PropertyChangingEventHandler(object sender, System.ComponentModel.PropertyChangingEventArgs e);
}

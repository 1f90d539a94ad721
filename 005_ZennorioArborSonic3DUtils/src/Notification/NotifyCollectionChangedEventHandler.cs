namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Represents the method that will handle the CollectionChanged event.
    /// </summary>
    public delegate void NotifyCollectionChangedEventHandler( object sender, NotifyCollectionChangedEventArgs e );
}

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Represents the method that will handle the CollectionChanging event.
    /// </summary>
    public delegate void CollectionChangingEventHandler( object sender, CollectionChangingEventArgs e );
}

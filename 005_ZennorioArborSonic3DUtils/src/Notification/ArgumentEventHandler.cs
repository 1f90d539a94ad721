namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Represents the method that will handle a generic event that carries an argument.
    /// </summary>
    public delegate void ArgumentEventHandler<T>( object sender, ArgumentEventArgs<T> e );
}

using System.ComponentModel;
using System.Security.Permissions;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Represents the method that will handle the PropertyChanging event of an System.ComponentModel.IPropertyChanging.
    /// </summary>
    [HostProtection( SecurityAction.LinkDemand, SharedState = true )]
    public delegate void PropertyChangingEventHandler( object sender, PropertyChangingEventArgs e );
}

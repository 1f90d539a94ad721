using System.Security.Permissions;
using System;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Provides data for System.ComponentModel.INotifyPropertyChanging.PropertyChanging events.
    /// </summary>
    [HostProtection(SecurityAction.LinkDemand, SharedState = true)] 
    internal class PropertyChangingEventArgs : EventArgs
    {
        #region Private Fields
        private readonly string propertyName;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PropertyChangingEventArgs class.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that is changing.
        /// </param>
        public PropertyChangingEventArgs(string propertyName)
        {
            this.propertyName = propertyName;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the name of the property that is changing.
        /// </summary>
        /// <returns>
        /// The name of the property that is changing.
        /// </returns>
        public virtual string PropertyName
        {
            // This is virtual, so derived classes can report a different name than the one stored.
            get { return propertyName; }
        }
        #endregion
    }
}

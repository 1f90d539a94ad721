/*
 * Extends the framework's property-changed arguments with the old and new values, which
 * PropertyNotification.OnPropertyChanged fills just before raising the event.
 */
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// PropertyChangedEventArgs
    /// </summary>
    class PropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        //---------------
        #region Members
        //---------------

        private object oldValue;
        private object newValue;

        #endregion

        //------------------
        #region Construct
        //------------------

        public PropertyChangedEventArgs(string sPropertyName)
            : base(sPropertyName)
        {
            // The base constructor runs first, so a rejected name is refused only after the base
            // has stored it. The thrown exception still keeps the object from being used.
            Ensure.IsNotNullOrEmptyOrLengthy( sPropertyName, "sPropertyName" );
        }

        #endregion

        //--------------------------
        #region Property Accessors
        //--------------------------

        public object OldValue
        {
            get
            {
                return oldValue;
            }
            set
            {
                oldValue = value;
            }
        }
        
        public object NewValue
        {
            get
            {
                return newValue;
            }
            set
            {
                newValue = value;
            }
        }

        #endregion
    }
}

/*
 * Extends the framework's property-changing arguments with old and new values and a Cancel flag
 * that a handler sets to veto the change.
 */
namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// PropertyChangingEventArgsEx
    /// </summary>
    class PropertyChangingEventArgsEx : System.ComponentModel.PropertyChangingEventArgs
    {
        //---------------
        #region Members
        //---------------

        private object oldValue;
        private object newValue;
        private bool bCancel;

        #endregion

        //------------------
        #region Construct
        //------------------

        public PropertyChangingEventArgsEx(string sPropertyName)
            : base(sPropertyName)
        {
            // The name is validated after the base constructor has stored it.
            Utils.Validation.Ensure.IsNotNullOrEmptyOrLengthy(sPropertyName, "sPropertyName");
            bCancel = false;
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

        /// <summary>
        /// PropertyNotification.OnPropertyChanging clears this flag before each raise and reads it
        /// after all handlers have run. The last value written by any handler decides, and one
        /// instance can be reused across changes.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return bCancel;
            }
            set
            {
                bCancel = value;
            }
        }

        #endregion
    }
}

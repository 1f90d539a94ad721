/*
 * Base for objects that announce property changes through the standard changing and changed
 * events. SetProperty drives the sequence: equal values stop it, and the changing event may veto
 * the change through Cancel. Only an accepted value is stored, and then the changed event carries
 * the old and new values. Callers supply the argument objects, which are filled in here and may be
 * reused.
 */
using System;
using System.ComponentModel;
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// PropertyNotification
    /// </summary>
    abstract class PropertyNotification : INotifyPropertyChanging, INotifyPropertyChanged
    {
        //---------------
        #region Members
        //---------------

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        #endregion

        //-------------
        #region Open
        //-------------

        /// <summary>
        /// Makes the <code>PropertyChanged</code> and <code>PropertyChanging</code> events null
        /// </summary>
        private void UnsubscribePropertyEventListeners()
        {
            PropertyChanged = null;
            PropertyChanging = null;
        }

        #endregion

        //-------------------
        #region OnXXXXXXXX
        //-------------------

        protected void OnPropertyChanged(PropertyChangedEventArgs e, object oldValue, object newValue)
        {
            // Here PropertyChangedEventArgs resolves to the local subclass, so callers must pass
            // that type rather than the framework one.
            Ensure.IsNotNull(e, "e");

            // With no subscribers the arguments are left untouched and nothing is raised.
            if (PropertyChanged != null)
            {
                e.OldValue = oldValue;
                e.NewValue = newValue;

                PropertyChanged.Invoke(this, e);
            }
        }

        protected bool OnPropertyChanging(PropertyChangingEventArgsEx e, object oldValue, object newValue)
        {
            Ensure.IsNotNull(e, "e");

            if (PropertyChanging != null)
            {
                // Clear the cancel flag first
                e.Cancel = false;

                e.OldValue = oldValue;
                e.NewValue = newValue;

                PropertyChanging.Invoke(this, e);

                return !e.Cancel;
            }

            return true;
        }

        #endregion

        //------------------------
        #region PropertyChanging
        //------------------------

        protected bool CanChangeProperty<T>(PropertyChangingEventArgsEx e, T currValue, T newValue)
        {
            // Object.Equals treats two nulls as equal and compares boxed value types by value, so
            // setting 5 over 5 returns false and raises neither event.
            if (Object.Equals(currValue, newValue))
            {
                return false;
            }

            return OnPropertyChanging(e, currValue, newValue);
        }

        #endregion

        //------------------
        #region PropertyX
        //------------------

        protected void SetProperty<T>(PropertyChangingEventArgsEx changing, PropertyChangedEventArgs changed, ref T field, T newValue)
        {
            if (this.CanChangeProperty<T>(changing, field, newValue))
            {
                // The old value is kept before assignment so the changed event can report it. The
                // field is written only after the changing event was not cancelled.
                T oldValue = field;
                field = newValue;

                this.OnPropertyChanged(changed, oldValue, newValue);
            }
        }

        #endregion
    }
}

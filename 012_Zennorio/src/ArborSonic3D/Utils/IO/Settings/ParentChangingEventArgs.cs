/*
 * Carries the setting node that is about to become the new parent, plus the Cancel flag from
 * CancelEventArgs that a handler can set to stop the change.
 */
using System.ComponentModel;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    internal class ParentChangingEventArgs : CancelEventArgs
    {
        private ISettingNode newParent;

        public ParentChangingEventArgs(ISettingNode newParent)
        {
            this.newParent = newParent;
        }

        /// <summary>
        /// Lets the caller preset Cancel; the one-argument constructor leaves it at the
        /// CancelEventArgs default of false.
        /// </summary>
        public ParentChangingEventArgs(ISettingNode newParent, bool bCancel)
            : base(bCancel)
        {
            this.newParent = newParent;
        }

        public ISettingNode NewParent
        {
            get { return newParent; }
        }
    }
}

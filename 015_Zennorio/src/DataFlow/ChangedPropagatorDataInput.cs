/*
 * Raises Changed on demand or from another event, without touching the stored value.
 */
using System;

namespace Zennorio.DataFlow
{
    public class ChangedPropagatorDataInput<T> : DataInput<T>
    {
        public void FlagChanged()
        {
            RaiseChanged();
        }
        public void ProxyChanged(object sender, EventArgs e)
        {
            RaiseChanged();
        }
    }
}

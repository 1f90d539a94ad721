using System;

namespace Zennorio.DataFlow
{
    /// <summary>
    /// Can propagate a changed event or can be flagged as changed.
    /// Useful for chaining Dataflow links together
    /// </summary>
    class ChangedPropagatorDataInput<T> : DataInput<T>
    {
        /// <summary>
        /// Flag as changed
        /// </summary>
        public void FlagChanged()
        {
            // Notifies listeners without touching the value or running the Validator.
            RaiseChanged();
        }
        /// <summary>
        /// Usefull for signal splitting
        /// </summary>
        public void ProxyChanged(object sender, EventArgs e)
        {
            // Matches the EventHandler signature so it can subscribe directly to another
            // provider's Changed event.
            RaiseChanged();
        }
    }
}

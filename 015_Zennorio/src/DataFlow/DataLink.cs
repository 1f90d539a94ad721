/*
 * Links to at most one IDataProvider and re-raises its Changed events as its own. Connect first
 * disconnects any current provider, then subscribes and raises ProviderChanged followed by
 * Changed. Disconnect unsubscribes and raises Changed followed by ProviderChanged. IsValid
 * requires a provider, that provider's validity, and the link's own Validator applied to the
 * provider's value.
 */
using System;

namespace Zennorio.DataFlow
{
    public class DataLink<T> : IDataLink<T>
    {
        IDataProvider<T> provider;
        public IDataProvider<T> Provider { get { return provider; } }

        public void Connect(IDataProvider<T> provider)
        {
            // Dropping the old provider first prevents a second subscription; passing null just
            // leaves the link disconnected.
            Disconnect();
            if (provider != null)
            {
                this.provider = provider;
                this.provider.Changed += OnProviderChanged;
                RaiseProviderChanged();
                RaiseChanged();
            }
        }
        public T Value
        {
            get
            {
                if (!IsConnected)
                {
                    throw new InvalidOperationException("Not plugged in.");
                }
                return provider.Value;
            }
        }
        public Predicate<T> Validator { get; set; }
        Object IDataProvider.Value { get { return Value; } }

        public bool IsValid
        {
            get
            {
                // The && order skips reading provider.Value when nothing is connected, since Value
                // would throw.
                return (IsConnected && provider.IsValid && (Validator?.Invoke(provider.Value) ?? true));
            }
        }
        public event EventHandler Changed;
        public void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        IDataProvider IDataLink.Provider { get { return Provider; } }



        #region IDataLink Members


        public bool IsConnected { get { return (provider != null); } }

        public void Connect(IDataProvider provider)
        {
            // A provider of another type fails this cast with InvalidCastException before anything
            // is disconnected.
            Connect((IDataProvider<T>)provider);
        }

        public void Disconnect()
        {
            if (provider != null)
            {
                provider.Changed -= OnProviderChanged;
                provider = null;
                RaiseChanged();
                RaiseProviderChanged();
            }
        }

        public event EventHandler ProviderChanged;
        void RaiseProviderChanged()
        {
            ProviderChanged?.Invoke(this, EventArgs.Empty);
        }
        void OnProviderChanged(object sender, EventArgs e)
        {
            RaiseChanged();
        }

        #endregion

    }
}

/*
 * Rebindable connection to one data provider that forwards the provider's value and validity,
 * applies its own optional validator and re-raises the provider's Changed events as its own.
 * Connecting and disconnecting both raise Changed and ProviderChanged, so subscribers recompute
 * when the source is swapped.
 */
using System;

namespace Zennorio.DataFlow {
    class DataLink<T> : IDataLink<T> {

        private IDataProvider<T> provider;
        public IDataProvider<T> Provider => provider;

        public void Connect(IDataProvider<T> provider) {
            // Detaching first prevents a double subscription on reconnect; a null provider leaves
            // the link disconnected.
            Disconnect();
            if (provider != null) {
                this.provider = provider;
                this.provider.Changed += this.OnProviderChanged;
                RaiseProviderChanged();
                RaiseChanged();
            }
        }

        public T Value {
            get {
                if (!IsConnected) {
                    // Reading an unconnected link throws, while IsValid returns false in that
                    // state.
                    throw new InvalidOperationException("Not plugged in.");
                }
                return provider.Value;
            }
        }

        public Predicate<T> Validator { get; set; }

        object IDataProvider.Value => Value;

        public bool IsValid => IsConnected && provider.IsValid && (Validator == null || Validator(provider.Value));

        public event EventHandler Changed;

        public void RaiseChanged() {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void ClearEventHandlers() {
            // Handlers are cleared before Disconnect runs, so its events reach no subscriber.
            Changed = null;
            ProviderChanged = null;
            Disconnect();
        }

        IDataProvider IDataLink.Provider => Provider;

        public bool IsConnected => provider != null;

        public void Connect(IDataProvider provider) {
            // A provider of another element type makes this cast throw InvalidCastException.
            Connect((IDataProvider<T>)provider);
        }

        public void Disconnect() {
            if (provider != null) {
                provider.Changed -= OnProviderChanged;
                provider = null;
                RaiseChanged();
                RaiseProviderChanged();
            }
        }

        public event EventHandler ProviderChanged;

        private void RaiseProviderChanged() {
            ProviderChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnProviderChanged(object sender, EventArgs e) {
            RaiseChanged();
        }

    }

}

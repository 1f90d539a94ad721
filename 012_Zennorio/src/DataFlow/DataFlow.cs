/*
 * Defines how values propagate. Providers expose a value, its validity and a Changed event; inputs
 * make the value settable; links take their value from a provider that can be connected,
 * disconnected and swapped, raising ProviderChanged.
 */
using System;

namespace Zennorio.DataFlow
{
    public interface IDataInput : IDataProvider
    {
        /// <summary>
        /// The new keyword hides the read-only Value of IDataProvider, so an implementation
        /// supplies both accessors and must keep them returning the same value.
        /// </summary>
        new object Value { get; set; }
    }

    public interface IDataInput<T> : IDataProvider<T>, IDataProvider, IDataInput
    {
        new T Value { get; set; }
    }

    public interface IDataLink : IDataProvider
    {
        IDataProvider Provider { get; }
        bool IsConnected { get; }
        void Connect(IDataProvider provider);
        void Disconnect();
        event EventHandler ProviderChanged;
    }

    public interface IDataLink<T> : IDataProvider<T>, IDataProvider, IDataLink
    {
        new IDataProvider<T> Provider { get; }
        void Connect(IDataProvider<T> provider);
    }

    public interface IDataProvider
    {
        object Value { get; }
        bool IsValid { get; }
        event EventHandler Changed;
        void ClearEventHandlers();
    }

    public interface IDataProvider<T> : IDataProvider
    {
        new T Value { get; }
        void RaiseChanged();
    }
}

/*
 * Provider that can be connected to a source provider and disconnected again. It reports the
 * current source and whether one is attached, and raises ProviderChanged when the source changes;
 * the generic form narrows the source to T.
 */
using System;

namespace Zennorio.DataFlow
{
	public interface IDataLink : IDataProvider
	{
		IDataProvider Provider { get; }

		bool IsConnected { get; }

		void Connect(IDataProvider provider);
		void Disconnect();
		event EventHandler ProviderChanged;
	}

	public interface IDataLink<T> : IDataProvider<T>, IDataLink
	{
		new IDataProvider<T> Provider { get; }

		void Connect(IDataProvider<T> provider);
	}

}

/*
 * Minimal readable data source: an untyped value, a validity flag and a Changed event.
 */
using System;

namespace Zennorio.DataFlow
{
	public interface IDataProvider
	{
		object Value { get; }

		bool IsValid { get; }

		event EventHandler Changed;
	}
}

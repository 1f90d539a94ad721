/*
 * Untyped data provider whose object Value can also be set.
 */
using System;

namespace Zennorio.DataFlow
{
	public interface IDataInput : IDataProvider
	{
		new Object Value { get; set; }
	}
}

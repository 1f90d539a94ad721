using System;
using Mechanical.Bootstrap;

namespace Zennorio.Common.Bootstrap
{
	/// <summary>
	/// An <see cref="IExceptionSink"/> reserved for debugging; it currently ignores handled exceptions.
	/// You should not rely on it for error reporting/monitoring in production.
	/// </summary>
	public class BreakpointExceptionSink : IExceptionSink
	{
		public BreakpointExceptionSink()
		{ }
		/// <summary>
		/// The body is empty, so every exception passed here, null included, is dropped.
		/// </summary>
		public void Handle(Exception exception)
		{
		}
	}
}

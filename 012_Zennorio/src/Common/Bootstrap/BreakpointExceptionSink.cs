namespace Zennorio.Common.Bootstrap {
	using System;
	using System.Diagnostics;

	using Mechanical.Bootstrap;

	internal class BreakpointExceptionSink : IExceptionSink {
		public void Handle(Exception exception) {
#if DEBUG
			var ex = exception?.GetBaseException();
			if (Debugger.IsAttached && ex != null) {
				Debugger.Break();
			}
#endif
		}
	}
}

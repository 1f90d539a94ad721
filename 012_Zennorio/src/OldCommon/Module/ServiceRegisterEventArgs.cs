/*
 * Carries the service and whether it was added or removed to registry monitors. Both values are
 * set once in the constructor.
 */
using System;

namespace Zennorio.OldCommon.Module
{
    public class ServiceRegisterEventArgs : EventArgs
    {
        public ServiceRegisterEventArgs(IService service, ServiceRegisterChange change)
        {
            this.Service = service;
            this.Change = change;
        }

        public IService Service { get; private set; }
        public ServiceRegisterChange Change { get; private set; }
    }
}

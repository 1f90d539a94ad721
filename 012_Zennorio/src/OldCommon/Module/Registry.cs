/*
 * Stores services by full name, keeps an optional "preferred" service per type, and keeps change
 * monitors per type. Register lets the service attach itself, then stores it and notifies
 * monitors. Unregister reverses this and also drops every preference pointing at the service.
 * Lookups by type check the preference first, then fall back to the first stored service that is
 * an instance of the type. Monitors are multicast delegates that fire for any service that is an
 * instance of their key type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.OldCommon.Module
{
    class Registry : IRegistry
    {
        public Registry()
        {
            services = new Dictionary<string, IService>();
            prefServices = new Dictionary<Type, IService>();
            monitors = new Dictionary<Type, EventHandler<ServiceRegisterEventArgs>>();
        }

        public IModuleLoader LoadModule(string file_name)
        {
            // Loads the assembly from its full path, then returns the first type, in GetTypes
            // order, that IModuleLoader is assignable from, built with its parameterless
            // constructor. Without such a type it falls back to AutoModuleLoader.
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(file_name));
            Type interfaceType = typeof(IModuleLoader);
            foreach(Type type in assembly.GetTypes())
            {
                if(interfaceType.IsAssignableFrom(type))
                    return (IModuleLoader)type.GetConstructor(Type.EmptyTypes).Invoke(null);
            }
            return new AutoModuleLoader(assembly);
        }

        public virtual void Register(IService service)
        {
            // Preconditions: the service is not null, is not attached to any registry yet, and its
            // full name is not yet used here.
            Ensure.IsNotNull(service, "service");
            Ensure.IsNull(service.Registry, "service.Registry");
            Ensure.IsFalse(services.ContainsKey(service.FullName), "services.ContainsKey(service.FullName)");

            // OnRegister runs before the service is stored. While it runs, the service can query
            // this registry but cannot find itself, and if it throws, nothing is stored or
            // notified.
            service.OnRegister(this);
            services.Add(service.FullName, service);
            NotifyMonitors(service, ServiceRegisterChange.Added);
        }
        public virtual void Unregister(IService service)
        {
            EnsureValidSrv(service);

            service.OnUnregister();
            services.Remove(service.FullName);

            if(prefServices.ContainsValue(service))
            {
                // Keys are collected first because removing from a Dictionary while enumerating it
                // throws InvalidOperationException.
                List<Type> delete_list = new List<Type>();
                foreach(var pair in prefServices)
                    if(pair.Value == service)
                        delete_list.Add(pair.Key);
                while(delete_list.Count != 0)
                {
                    Type del_key = delete_list[delete_list.Count - 1];
                    delete_list.RemoveAt(delete_list.Count - 1);
                    prefServices.Remove(del_key);
                }
            }

            NotifyMonitors(service, ServiceRegisterChange.Removed);
        }

        /// <summary>
        /// A null service clears the preference for the type. Otherwise the only check is that the
        /// service is attached to some registry.
        /// </summary>
        public virtual void Prefer(Type service_type, IService service)
        {
            if(service == null)
            {
                prefServices.Remove(service_type);
                return;
            }
            EnsureValidSrv(service);
            prefServices[service_type] = service;
        }
        public virtual void Prefer<TService>(IService service)
        {
            Prefer(typeof(TService), service);
        }

        public void RegisterAndPrefer(Type service_type, IService service)
        {
            Register(service);
            Prefer(service_type, service);
        }
        /// <summary>
        /// The casts go through object because TService is unconstrained. A value that is not an
        /// IService throws InvalidCastException before anything is registered.
        /// </summary>
        public void RegisterAndPrefer<TService>(TService service)
        {
            Register((IService)(object)service);
            Prefer(typeof(TService), (IService)(object)service);
        }

        public virtual IService Get(string full_name)
        {
            Ensure.IsNotNullOrEmpty(full_name, "full_name");
            // The indexer throws KeyNotFoundException for an unknown name.
            return services[full_name];
        }

        public virtual IService TryGetPrefered(Type service_type)
        {
            // Returns null when the type has no preference.
            IService srv = null;
            prefServices.TryGetValue(service_type, out srv);
            return srv;
        }
        public virtual TService TryGetPrefered<TService>()
        {
            return (TService)(object)this.TryGetPrefered(typeof(TService));
        }
        public virtual IService GetPrefered(Type service_type)
        {
            // Throws KeyNotFoundException when the type has no preference.
            return prefServices[service_type];
        }
        public virtual TService GetPrefered<TService>()
        {
            return (TService)(object)prefServices[typeof(TService)];
        }

        public virtual IService TryGetOne(Type service_type)
        {
            IService prefSrv;
            if(prefServices.TryGetValue(service_type, out prefSrv))
                return prefSrv;

            // Returns the first match in enumeration order, or null when nothing matches.
            foreach(IService service in GetAll(service_type))
                return service;
            return null;
        }
        public virtual TService TryGetOne<TService>()
        {
            return (TService)(object)this.TryGetOne(typeof(TService));
        }
        public virtual IService GetOne(Type service_type)
        {
            IService s = this.TryGetOne(service_type);
            if(s == null)
                throw new KeyNotFoundException("Service for type '" + service_type.ToString() + "' not registered.");
            return s;
        }
        public virtual TService GetOne<TService>()
        {
            return (TService)(object)this.GetOne(typeof(TService));
        }

        public virtual IEnumerable<IService> GetAll()
        {
            return services.Values;
        }
        /// <summary>
        /// Lazy iterator: the filter runs at enumeration time, so registering or unregistering
        /// while a caller enumerates makes the dictionary enumerator throw.
        /// </summary>
        public virtual IEnumerable<IService> GetAll(Type service_type)
        {
            foreach(IService s in this.GetAll())
                if(service_type.IsInstanceOfType(s))
                    yield return s;
        }
        public virtual IEnumerable<TService> GetAll<TService>()
        {
            foreach(IService s in this.GetAll())
                if(s is TService)
                    yield return (TService)(object)s;
        }

        public void AddMonitor(Type service_type, EventHandler<ServiceRegisterEventArgs> monitor)
        {
            // Reading a missing key throws KeyNotFoundException, which is the path that adds the
            // first monitor for a type.
            try { monitors[service_type] = (EventHandler<ServiceRegisterEventArgs>)Delegate.Combine(monitors[service_type], monitor); }
            catch(KeyNotFoundException) { monitors.Add(service_type, monitor); }
        }
        public void AddMonitor<TService>(EventHandler<ServiceRegisterEventArgs> monitor)
        {
            this.AddMonitor(typeof(TService), monitor);
        }
        public void RemoveMonitor(Type service_type, EventHandler<ServiceRegisterEventArgs> monitor)
        {
            // Removing the last handler leaves a null entry in the dictionary, which is why
            // NotifyMonitors checks for null.
            try { monitors[service_type] = (EventHandler<ServiceRegisterEventArgs>)Delegate.Remove(monitors[service_type], monitor); }
            catch(KeyNotFoundException) { }
        }
        public void RemoveMonitor<TService>(EventHandler<ServiceRegisterEventArgs> monitor)
        {
            this.RemoveMonitor(typeof(TService), monitor);
        }

        protected void EnsureValidSrv(IService srv)
        {
            Ensure.IsNotNull(srv, "srv");
            Ensure.IsNotNull(srv.Registry, "srv.Registry");
        }

        protected void NotifyMonitors(IService service, ServiceRegisterChange change)
        {
            foreach(var monitor in monitors)
            {
                // Matching is by instance type. For example, a monitor keyed on IService fires for
                // every service, and one keyed on a specific interface fires only for its
                // implementers.
                if(monitor.Key.IsInstanceOfType(service) && monitor.Value != null)
                    monitor.Value(this, new ServiceRegisterEventArgs(service, change));
            }
        }

        /// <summary>
        /// Keyed by IService.FullName, the same key that Register checks for duplicates.
        /// </summary>
        private Dictionary<string, IService> services;
        private Dictionary<Type, IService> prefServices;

        private Dictionary<Type, EventHandler<ServiceRegisterEventArgs>> monitors;
    }
}

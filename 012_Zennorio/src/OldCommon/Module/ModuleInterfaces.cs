/*
 * Builds a service registry. A module loader lists the services it offers, loads one by name, or
 * auto-loads them into a registry. The registry keeps registered services, a preferred service per
 * type, and monitors for registration changes. Each IService gets OnRegister and OnUnregister
 * callbacks and exposes the registry it belongs to.
 */
using System;
using System.Collections.Generic;

namespace Zennorio.OldCommon.Module
{
    public interface IModuleLoader
    {
        string ModuleName { get; }
        string[] Services { get; }
        IService LoadService(string name);
        void AutoLoad(IRegistry registry);
    }

    public interface IRegistry
    {
        IModuleLoader LoadModule(string file_name);
        void Register(IService service);
        void Unregister(IService service);

        void Prefer(Type service_type, IService service);
        void Prefer<TService>(IService service);

        void RegisterAndPrefer(Type service_type, IService service);
        void RegisterAndPrefer<TService>(TService service);

        /// <summary>
        /// Most lookups come in pairs, one taking a Type and one generic in TService, and most have
        /// both a Get and a TryGet variant.
        /// </summary>
        IService Get(string full_name);
        IService GetPrefered(Type service_type);
        TService GetPrefered<TService>();
        IService TryGetPrefered(Type service_type);
        TService TryGetPrefered<TService>();

        IService TryGetOne(Type service_type);
        TService TryGetOne<TService>();
        IService GetOne(Type service_type);
        TService GetOne<TService>();

        IEnumerable<IService> GetAll();
        IEnumerable<IService> GetAll(Type service_type);
        IEnumerable<TService> GetAll<TService>();

        /// <summary>
        /// Monitors are keyed by service type and receive ServiceRegisterEventArgs describing the
        /// change.
        /// </summary>
        void AddMonitor(Type service_type, EventHandler<ServiceRegisterEventArgs> monitor);
        void AddMonitor<TService>(EventHandler<ServiceRegisterEventArgs> monitor);
        void RemoveMonitor(Type service_type, EventHandler<ServiceRegisterEventArgs> monitor);
        void RemoveMonitor<TService>(EventHandler<ServiceRegisterEventArgs> monitor);
    }

    public interface IService
    {
        string ShortName { get; }
        string FullName { get; }
        IRegistry Registry { get; }
        void OnRegister(IRegistry registry);
        void OnUnregister();
    }

    public enum ServiceRegisterChange
    {
        Added,
        Removed
    }
}

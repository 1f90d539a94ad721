/*
 * Builds a list of service type names from an assembly once, in the constructor. Later it turns
 * those names back into new instances by reflection. AutoLoad registers one new instance of each
 * listed service, in scan order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.OldCommon.Module
{
    /// <summary>
    /// Fallback loader for assemblies with no IModuleLoader of their own. It exposes every concrete
    /// type that implements IService and has a public parameterless constructor.
    /// </summary>
    class AutoModuleLoader : IModuleLoader
    {
        private Assembly           mdlAssembly = null;
        private List<string>       services    = null;

        public AutoModuleLoader(Assembly assembly)
        {
            Ensure.IsNotNull(assembly, "assembly");

            mdlAssembly = assembly;
            services = new List<string>();

            foreach(Type type in mdlAssembly.GetTypes())
            {
                // Interfaces also report IsAbstract, so they are skipped here along with abstract
                // classes.
                if(type.IsAbstract)
                    continue;
                // Matches the interface by its full name. The false argument makes the match
                // case-sensitive.
                if(type.GetInterface(typeof(IService).FullName, false) == null)
                    continue;
                // GetConstructor with Type.EmptyTypes finds only a public parameterless
                // constructor.
                if(type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                services.Add(type.FullName);
            }

            this.ModuleName = mdlAssembly.GetName().Name;
            this.Services = services.ToArray();
        }

        public string ModuleName { get; private set; }
        public string[] Services { get; private set; }
        public IService LoadService(string name)
        {
            // Only names found by the constructor's scan are accepted. Each successful call
            // creates a new instance.
            if(!services.Contains(name))
                throw new ArgumentException("Service '" + name + "' not found.");
            return (IService)mdlAssembly.GetType(name, true).
                GetConstructor(Type.EmptyTypes).
                Invoke(null);
        }
        public void AutoLoad(IRegistry registry)
        {
            Ensure.IsNotNull(registry, "registry");

            // Each AutoLoad call creates new instances, so calling it twice on one registry tries
            // to register the same full names again.
            foreach(string service in services)
                registry.Register(LoadService(service));
        }
    }
}

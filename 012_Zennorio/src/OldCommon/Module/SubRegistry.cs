/*
 * Layers a child registry over a parent. own_list maps a full name to true when the service is
 * registered here, or to false when it is only hidden from this view. Lookups try local data
 * first, then the parent, and filter out any parent service whose name is in own_list: owned names
 * are served locally, and hidden names yield null or throw. Parent change events are passed on to
 * this registry's monitors unless the name is in own_list.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.OldCommon.Module
{
    class SubRegistry : Registry
    {
        public SubRegistry(IRegistry parent)
        {
            Ensure.IsNotNull(parent, "parent");

            this.parent = parent;
            this.own_list = new Dictionary<string, bool>();
            // Keying on IService matches every service, so every parent change reaches
            // ParentMonitor.
            this.parent.AddMonitor(typeof(IService), ParentMonitor);
        }

        public override void Register(IService service)
        {
            base.Register(service);
            // Setting true also replaces an earlier hide marker for the same name.
            own_list[service.FullName] = true;
        }
        public override void Unregister(IService service)
        {
            Ensure.IsNotNull(service, "service");
            // Owned services are really unregistered and forgotten. For any other service only a
            // false marker is stored and the parent is untouched. For example, after hiding the
            // parent's "X.Log", Get("X.Log") throws KeyNotFoundException here while the parent
            // still holds it.
            if(own_list.ContainsKey(service.FullName) && own_list[service.FullName])
            {
                base.Unregister(service);
                own_list.Remove(service.FullName);
            }
            else
            {
                own_list[service.FullName] = false;
            }
        }

        public override IService Get(string full_name)
        {
            bool own;
            // A true marker reads the local store, a false marker means hidden, and no marker
            // defers to the parent.
            if(own_list.TryGetValue(full_name, out own))
            {
                if(own)
                    return base.Get(full_name);
                throw new KeyNotFoundException();
            }
            return parent.Get(full_name);
        }

        public override IService TryGetPrefered(Type service_type)
        {
            IService srv = base.TryGetPrefered(service_type);
            if(srv != null)
                return srv;

            srv = parent.TryGetPrefered(service_type);
            bool own;
            // A parent preference whose name is in own_list is replaced. If the parent prefers
            // "A.S" and this registry owns its own "A.S", the local instance is returned. If "A.S"
            // is only hidden, null is returned.
            if(srv != null && own_list.TryGetValue(srv.FullName, out own))
                srv = own ? base.Get(srv.FullName) : null;
            return srv;
        }
        public override IService GetPrefered(Type service_type)
        {
            IService srv = this.TryGetPrefered(service_type);
            if(srv == null)
                throw new KeyNotFoundException();
            return srv;
        }
        public override TService GetPrefered<TService>()
        {
            return (TService)(object)this.GetPrefered(typeof(TService));
        }

        public override IService TryGetOne(Type service_type)
        {
            // base.TryGetOne enumerates through the overridden GetAll, so it already finds parent
            // services not named in own_list. The parent is asked only when none of those match.
            IService srv = base.TryGetOne(service_type);
            if(srv != null)
                return srv;

            srv = parent.TryGetOne(service_type);
            bool own;
            if(srv != null && own_list.TryGetValue(srv.FullName, out own))
                srv = own ? base.Get(srv.FullName) : null;
            return srv;
        }

        public override IEnumerable<IService> GetAll()
        {
            // Local services come first. Parent services named in own_list are skipped, whether
            // owned locally or hidden.
            foreach(IService s in base.GetAll())
                yield return s;
            foreach(IService s in parent.GetAll())
                if(!own_list.ContainsKey(s.FullName))
                    yield return s;
        }

        public override IEnumerable<IService> GetAll(Type service_type)
        {
            foreach(IService s in base.GetAll(service_type))
                yield return s;
            foreach(IService s in parent.GetAll(service_type))
                if(!own_list.ContainsKey(s.FullName))
                    yield return s;
        }
        public override IEnumerable<TService> GetAll<TService>()
        {
            // Goes through the typed GetAll override so that parent services are included and
            // filtered the same way.
            foreach(IService s in this.GetAll(typeof(TService)))
                yield return (TService)(object)s;
        }

        /// <summary>
        /// Local changes notify through base.Register and base.Unregister. This handler adds parent
        /// changes for names this registry does not own or hide.
        /// </summary>
        private void ParentMonitor(object sender, ServiceRegisterEventArgs e)
        {
            if(!own_list.ContainsKey(e.Service.FullName))
                NotifyMonitors(e.Service, e.Change);
        }

        private IRegistry parent;
        private Dictionary<string, bool> own_list;
    }
}

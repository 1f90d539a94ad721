/*
 * Base for registrable services. Their name defaults to the runtime type's full name, and the
 * short name is the last dot-separated part. Registry is set by OnRegister and cleared by
 * OnUnregister, which Registry calls around storing and removing the service.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.OldCommon.Module
{
    public abstract class ServiceBase : IService
    {
        protected ServiceBase()
        {
            this.FullName = this.GetType().FullName;
            // Example: "N.Outer+Inner" splits into ["N", "Outer+Inner"], so ShortName is
            // "Outer+Inner". A name with no dot becomes its own short name.
            string[] splitCopy = FullName.Split(new char[] { '.' });
            this.ShortName = splitCopy[splitCopy.Length-1];
        }

        public string ShortName { get; private set; }
        public string FullName { get; private set; }
        protected void SetFullName(string full_name)
        {
            // Renaming is only allowed before registration, because a registry keys services by
            // FullName.
            Ensure.IsNull(this.Registry, "Registry");
            Ensure.IsNotNullOrEmptyOrHollow(full_name, "full_name");
            this.FullName = full_name;
            string[] splitCopy = FullName.Split(new char[] { '.' });
            this.ShortName = splitCopy[splitCopy.Length-1];
        }

        public IRegistry Registry { get; private set; }
        public virtual void OnRegister(IRegistry registry)
        {
            Ensure.IsNotNull(registry, "registry");
            this.Registry = registry;
        }
        public virtual void OnUnregister()
        {
            this.Registry = null;
        }
    }
}

using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Module;

namespace Zennorio
{
    /// <summary>
    /// Generic object factory that uses a delegate to create new objects
    /// </summary>
    /// <typeparam name="T">The type of the object to create</typeparam>
    internal class MethodFactory<T> : ServiceBase, IObjectProvider<T> where T : class
    {
        /// <summary>
        /// Must be set before Get is called; each call to Get invokes it again, so a new object is
        /// returned only if the delegate makes one.
        /// </summary>
        public CreatorMethod Creator { get; set; }

        public MethodFactory() { }
        /// <summary>
        /// The name is passed to the service base, presumably for lookup in the registry.
        /// </summary>
        public MethodFactory(string full_name)
        {
            SetFullName(full_name);
        }

        public T Get()
        {
            Ensure.IsNotNull(Creator, nameof(Creator));
            return Creator();
        }

        /// <summary>
        /// The method that should return a new object.
        /// </summary>
        /// <returns>An object of type T.</returns>
        public delegate T CreatorMethod();
    }
}

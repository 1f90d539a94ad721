using System;
using Zennorio.OldCommon.Module;

namespace Zennorio
{
    /// <summary>
    /// Generic object factory that creates object of type Type 
    /// </summary>
    /// <typeparam name="TFace">The type of the object to create</typeparam>
    /// <typeparam name="TImpl">The implementation type behind the TFace interface</typeparam>
    internal class SimpleFactory<TFace, TImpl> : ServiceBase, IObjectProvider<TFace> where TFace : class where TImpl : TFace, new()
    {
        /// <summary>
        /// Objects are made by the parameterless constructor of TImpl, which the new() constraint
        /// requires.
        /// </summary>
        public SimpleFactory() { }

        public SimpleFactory(string full_name)
        {
            SetFullName(full_name);
        }

        /// <summary>
        /// A method that should return a new object.
        /// </summary>
        public TFace Get()
        {
            // Every call returns a new instance; nothing is cached.
            return new TImpl();
        }
    }
}

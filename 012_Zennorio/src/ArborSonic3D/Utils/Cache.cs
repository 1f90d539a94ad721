using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// A LIFO pool of reusable instances. Subclasses override CreateNew to build new objects and
    /// Initialize and Release to reset them. The pool is not synchronized.
    /// </summary>
    internal class Cache<T> where T : class
    {
        private List<T> cachedItems;

        public Cache()
        {
            cachedItems = new List<T>();
        }

        /// <summary>
        ///     Creates the cache container with custom initial storage capacity.
        /// </summary>
        public Cache(int capacity)
        {
            cachedItems = new List<T>(capacity);
        }

        /// <summary>
        /// By default an empty pool throws, so the base class can only hand back objects that were
        /// stored earlier.
        /// </summary>
        [PortedWithModifications]
        protected virtual T CreateNew() => throw
            CallInfo.DecorateException(new InvalidOperationException("No cached objects are available!"));

        /// <summary>
        ///     Initializes the specified object.
        /// </summary>
        /// <param name="obj">The object to initialize.</param>
        protected virtual void Initialize(T obj)
        {
        }

        /// <summary>
        ///     Releases the specified object.
        /// </summary>
        /// <param name="obj">The object to release.</param>
        protected virtual void Release(T obj)
        {
        }

        /// <summary>
        /// Taking from the end avoids shifting the list, so the most recently stored object is
        /// returned first.
        /// </summary>
        public T Fetch
        {
            get
            {
                T obj;
                if (cachedItems.Count == 0)
                {
                    obj = CreateNew();
                }
                else
                {
                    var index = cachedItems.Count - 1;
                    obj = cachedItems[index];
                    cachedItems.RemoveAt(index);
                }

                // Initialize runs on both new and reused objects before they are returned.
                Initialize(obj);
                return obj;
            }
        }

        /// <summary>
        ///     Stores the specified object. This object should not be used afterwards.
        /// </summary>
        /// <exception cref="ArgumentNullException">obj</exception>
        public void Store(T obj)
        {
            Ensure.IsNotNull(obj, "obj");
            // The object is released before it is pooled, so Store does nothing to guard against
            // storing the same instance twice, which would hand it out twice.
            Release(obj);
            cachedItems.Add(obj);
        }

        public void Clear()
        {
            cachedItems.Clear();
        }
    }
}

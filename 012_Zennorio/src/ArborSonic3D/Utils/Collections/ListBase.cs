namespace Zennorio.ArborSonic3D.Utils.Collections
{
    // Basic blueprint for a C# list
    public abstract class ListBase<T> : ListBaseHelper<T>
    {
        /// <summary>
        /// Indexer get/set
        /// </summary>
        public new T this[int iIndex]
        {
            get
            {
                // The base indexer is get-only, so this one hides it to add a setter; both paths
                // go through Getter and Setter.
                return Getter(iIndex);
            }
            set
            {
                Setter(iIndex, value);
            }
        } // this
    } // class ListBase<T>
} // namespace

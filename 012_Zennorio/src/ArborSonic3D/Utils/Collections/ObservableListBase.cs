namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal abstract class ObservableListBase<T> : ObservableListBaseHelper<T>
    {
        /// <summary>
        /// These members hide the void versions from the base class so that callers get the veto
        /// result.
        /// </summary>
        public bool Insert(int index, T item)
        {
            return ObservableInsert(index, item);
        }

        /// <summary>
        /// Removes the ListBase<T> item at the specified index
        /// </summary>
        /// <param name="iIndex">The zero-based index of the item to remove.</param>
        public bool RemoveAt(int iIndex)
        {
            return ObservableRemoveAt(iIndex);
        } // RemoveAt()

        /// <summary>
        /// Removes all items from the ListBase<>
        /// </summary>
        public int Clear()
        {
            // Returns how many elements were actually removed; vetoed ones remain in the list.
            return ObservableClear();
        } // Clear()

        public bool Move(int iOldIndex, int iNewIndex)
        {
            return ObservableMove(iOldIndex, iNewIndex);
        } // Move()
    } // class ObservableListBase<T>
} // namespace

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    /// <summary>
    /// Writable list: the framework list members plus the read-only list queries.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public interface IList<T> : IReadOnlyList<T>, System.Collections.Generic.IList<T>
    {
        new T this[int iIndex]
        {
            get;
            set;
        }

        void Move(int iOldIndex, int iNewIndex);
    }
}

using System;

namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// A running BLE advertisement search and the devices it found.
    /// </summary>
    public interface IBleSearchResults
    {
        /// <summary>
        /// ContentChanged is raised at most once per this interval.
        /// </summary>
        TimeSpan ContentChangedInterval { get; set; }

        event Action ContentChanged;
        event Action SearchStopped;

        void StartSearch();
        void StopSearch();

        IBleSearchResultItem[] GetSnapshot();
    }
}

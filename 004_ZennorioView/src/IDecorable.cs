using System.Collections.Generic;

namespace Zennorio.View
{
    /// <summary>
    /// An object that can contains multiple <see cref="DecorationSlot"/>s.
    /// </summary>
    public interface IDecorable
    {
        /// <summary>
        /// Gets the <see cref="DecorationSlot"/>s.
        /// </summary>
        IList<DecorationSlot> Slots { get; }
    }
}

/*
 * Declares bit values for the planes of a box, and an object that exposes decoration slots.
 */
using System.Collections.Generic;
using Zennorio.Model.Math;

namespace Zennorio.View
{
    internal enum BoxPlanes
    {
        None = 0x00,
        Bottom = 0x01,
        Top = 0x02,
        Front = 0x04,
        Back = 0x08,
        Left = 0x10,
        Right = 0x20,
        /// <summary>
        /// 0x3C is 4+8+16+32, the four side planes; All (0x3F) adds Bottom and Top.
        /// </summary>
        AllParallelToZ = 0x3C,
        All = 0x3F,
    }

    interface IDecorable
    {
        IList<DecorationSlot> Slots { get; }
    }
}

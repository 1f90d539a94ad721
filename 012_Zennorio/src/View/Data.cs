/*
 * Lists surface drawing styles and transparency modes, which start at 0 with Points and Opacque.
 */
using System.Runtime.CompilerServices;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.View
{
    enum SurfaceType
    {
        Points,

        WireFrame,

        Filled
    }

    enum Transparency
    {
        Opacque,
        Fixed,
        ColorSchemaDefined
    }
}

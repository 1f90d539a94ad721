/*
 * Exposes color schemes and their names as lists, with an event for list changes.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model.Math;

namespace Zennorio.View
{
    interface IColorSchemeList
    {
        IList<string> Names { get; }
        IList<ColorScheme> Schemes { get; }
        event EventHandler ListChanged;
    }
}

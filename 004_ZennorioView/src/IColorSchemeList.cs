using System;
using System.Collections.Generic;

namespace Zennorio.View
{
    /// <summary>
    /// Provides access to a named list of <see cref="ColorScheme"/>s.
    /// </summary>
    public interface IColorSchemeList
    {
        /// <summary>
        /// Gets the names of the color schemes.
        /// </summary>
        IList<string> Names { get; }
        /// <summary>
        /// Gets the color schemes.
        /// </summary>
        IList<ColorScheme> Schemes { get; }
        /// <summary>
        /// Raised when the list changes.
        /// </summary>
        event EventHandler ListChanged;
    }
}

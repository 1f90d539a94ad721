using System;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// An object that can be made unchangeable; freezing cannot be undone.
    /// </summary>
    public interface IFreezable
    {
        void Freeze();

        bool IsFrozen
        {
            get;
        }

        event EventHandler Frozen;
    }
}

/*
 * Wraps one value of any type as event data, fixed when the object is built.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    internal class ArgumentEventArgs<T> : EventArgs
    {
        public T Argument { get; private set; }

        public ArgumentEventArgs(T argument)
        {
            Argument = argument;
        }
    }
}

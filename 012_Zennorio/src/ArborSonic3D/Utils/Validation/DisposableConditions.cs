/*
 * Supplies one shared, stateless condition for IDisposableObject values: Test throws
 * ObjectDisposedException named by id when the value is non-null and reports IsDisposed, and a
 * null value passes unchecked.
 */
using System;
using Zennorio.Utils;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    class DisposableConditions<T> where T : IDisposableObject
    {
        private class NotDisposedCondition : IValidationCondition<T>
        {
            public void Test(T value, string id)
            {
                if (value != null &&
                    value.IsDisposed)
                {
                    throw new ObjectDisposedException(id);
                }
            }
        }

        public static IValidationCondition<T> IsNotDisposed { get { return notDisposedCondition; } }

        private static NotDisposedCondition notDisposedCondition = new NotDisposedCondition();
    }
}

// Stands in for Mechanical.MVVM.UI of the outside library Mechanical: runs code on the UI thread.
using System;
using System.Threading.Tasks;
using Mechanical.Bootstrap;

namespace Mechanical.MVVM
{
    /// <summary>
    /// Runs code through the UI thread handler registered with <see cref="AppCore"/>. On the UI
    /// thread, or with no handler registered, the code runs at once on the calling thread.
    /// </summary>
    public static class UI
    {
        public static void Invoke(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var handler = AppCore.UIThreadHandler;
            if (handler == null || handler.IsOnUIThread())
                action();
            else
                handler.Invoke(action);
        }

        public static async Task<TResult> InvokeAsync<TResult>(Func<TResult> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            var handler = AppCore.UIThreadHandler;
            if (handler == null || handler.IsOnUIThread())
                return func();

            TResult result = default(TResult);
            await handler.InvokeAsync(() => { result = func(); }).ConfigureAwait(false);
            return result;
        }
    }
}

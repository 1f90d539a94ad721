/*
 * Searches an exception tree depth-first for the first exception of type TException and returns
 * null when none matches.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils
{
    internal static class ExceptionHelper
    {
        public static TException FindFirst<TException>(Exception exception) where TException : Exception
        {
            if (exception == null)
            {
                return null;
            }

            if (exception is TException)
            {
                return exception as TException;
            }

            AggregateException aggregateException = exception as AggregateException;
            if (aggregateException != null)
            {
                // Inner exceptions are tried in order, e.g. when searching for TimeoutException in
                // AggregateException[IOException, TimeoutException], the first branch yields null
                // and the second matches; AggregateException.InnerException is not walked
                // separately.
                for (int i = 0; i < aggregateException.InnerExceptions.Count; i++)
                {
                    TException innerMatch = FindFirst<TException>(aggregateException.InnerExceptions[i]);
                    if (innerMatch != null)
                    {
                        return innerMatch;
                    }
                }

                return null;
            }

            return FindFirst<TException>(exception.InnerException);
        }
    }
}

/*
 * Provides debug, warning and error logging entry points with optional exceptions; every body is
 * empty, so calls have no effect.
 */
using System;
using System.Diagnostics;

namespace ArborSonic3DExtractor
{
    static class Log
    {
        public static void Debug(string message, Exception exception = null)
        {
        }

        public static void Warn(string message, Exception exception = null)
        {
        }

        public static void Error(string message, Exception exception = null)
        {
        }
    }
}

/*
 * Lets an updater log warnings and errors with their exceptions and read the current language, and
 * lists how an update attempt can end.
 */
using System;
using System.Globalization;

namespace Zennorio.Updater2
{
    internal interface IUpdaterIntegration
    {
        void LogWarning(string message, Exception exception);
        void LogError(string message, Exception exception);
        CultureInfo CurrentLanguage { get; }
    }

    internal enum UpdateResult
    {
        Error,
        UserCancelled,
        SetupDownloadedAndStarted
    }
}

using Zennorio.ArborSonic3D.Utils;
using Zennorio.Log;
using Zennorio.Updater2;
using System;
using System.Globalization;

namespace Zennorio.Updater
{
    /// <summary>
    /// Implements IUpdaterIntegration by passing warnings and errors to FLog and reporting
    /// CsvTranslations.CurrentLanguage as the current language. Default is one shared instance.
    /// </summary>
    public class UpdaterIntegration : IUpdaterIntegration
    {
        public static readonly UpdaterIntegration Default = new UpdaterIntegration();

        public void LogWarning(string message, Exception exception)
        {
            FLog.Warn(message, exception);
        }

        public void LogError(string message, Exception exception)
        {
            FLog.Error(message, exception);
        }

        public CultureInfo CurrentLanguage => CsvTranslations.CurrentLanguage;
    }
}

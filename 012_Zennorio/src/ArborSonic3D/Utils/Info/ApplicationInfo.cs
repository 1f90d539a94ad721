/*
 * Captures, once at construction, the current application domain's application name and friendly
 * name, with null values replaced by the "<null>" marker from FormatInfo.
 */
using System;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// ApplicationInfo
    /// </summary>
    class ApplicationInfo
    {
        public ApplicationInfo()
        {
            AppDomainName = FormatInfo.ToString(AppDomain.CurrentDomain.SetupInformation.ApplicationName);
            FriendlyName = FormatInfo.ToString(System.Threading.Thread.GetDomain().FriendlyName);
        }

        public string AppDomainName
        {
            get;
            private set;
        }

        public string FriendlyName
        {
            get;
            private set;
        }
    }
}

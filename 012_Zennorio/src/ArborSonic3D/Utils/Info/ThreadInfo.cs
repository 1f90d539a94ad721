/*
 * Captures a snapshot of a thread's name, managed ID, priority and cultures, either from a live
 * thread or from explicit values, and exposes them read-only.
 */
using System.Threading;
using System.Security.Principal;
using System.Globalization;
using System.Security;
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// ThreadInfo
    /// </summary>
    class ThreadInfo
    {
        /// <summary>
        /// Describes the thread that runs the constructor.
        /// </summary>
        public ThreadInfo()
            : this( Thread.CurrentThread )
        {
        }

        public ThreadInfo( Thread thread )
        {
            Ensure.IsNotNull( thread, "thread" );

            // Values are read once here, so later changes to the thread are not reflected. A null
            // thread name is stored as the "<null>" marker.
            sName = FormatInfo.ToString( thread.Name );
            iID = thread.ManagedThreadId;
            priority = thread.Priority;
            culture = thread.CurrentCulture;
            uiCulture = thread.CurrentUICulture;
        }

        public ThreadInfo( string sName, int iID, ThreadPriority priority, CultureInfo culture, CultureInfo uiCulture )
        {
            // Only the cultures are checked. The ID and priority are stored as given, and a null
            // name becomes "<null>".
            Ensure.IsNotNull( culture, "culture" );
            Ensure.IsNotNull( uiCulture, "uiCulture" );

            this.sName = FormatInfo.ToString( sName );
            this.iID = iID;
            this.priority = priority;
            this.culture = culture;
            this.uiCulture = uiCulture;
        }

        //------------------
        #region Properties
        //------------------

        public string Name
        {
            get
            {
                return sName;
            }
        }

        public int ID
        {
            get
            {
                return iID;
            }
        }

        public ThreadPriority Priority
        {
            get
            {
                return priority;
            }
        }

        public CultureInfo Culture
        {
            get
            {
                return culture;
            }
        }

        public CultureInfo UICulture
        {
            get
            {
                return uiCulture;
            }
        }
        #endregion

        //--------------
        #region Member
        //--------------

        private string sName;
        /// <summary>
        /// These fields are assigned only in the constructors, so each instance stays unchanged
        /// after construction.
        /// </summary>
        private int iID;
        private ThreadPriority priority;
        private CultureInfo culture;
        private CultureInfo uiCulture;

        #endregion
    }
}

/*
 * Records where and on which thread something happened by pairing a call stack snapshot with
 * thread details, and attaches that record to an exception's Data dictionary under a fixed key.
 * DecorateException stores the record on first use and FromException reads it back. The extension
 * class lets callers write e.DecorateException() inline in a throw expression.
 */
using System;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// CallInfo
    /// </summary>
    [Serializable]
    class CallInfo
    {
        //---------------
        #region Consts
        //---------------

        private const string c_sKey = "CallInfo";

        #endregion
        
        //------------------------
        #region Info Properties
        //------------------------

        public CallInfo()
            : this( new CallStackInfo( 1 ), new ThreadInfo() )
        {
        }

        /// <summary>
        /// Both parts are required; the parameterless constructor fills them from the current
        /// thread and from the current call stack, skipping its own frame.
        /// </summary>
        public CallInfo( CallStackInfo callStackInfo, ThreadInfo threadInfo )
        {
            Ensure.IsNotNull( callStackInfo, "callStackInfo" );
            Ensure.IsNotNull( threadInfo, "threadInfo" );
            this.CallStack = callStackInfo;
            this.Thread = threadInfo;
        }

        public CallStackInfo CallStack
        {
            get;
            private set;
        }
        
        public ThreadInfo Thread
        {
            get;
            private set;
        }

        #endregion

        //-----------------------------------
        #region Exception Decoration Helpers
        //-----------------------------------

        public static T DecorateException<T>( T e ) where T : Exception
        {
            if ( e == null )
            {
                throw DecorateException<ArgumentNullException>( new ArgumentNullException( "e" ) );
            }
            else if ( !e.Data.Contains( c_sKey ) )
            {
                // Only the first decoration is stored, so decorating again after a rethrow keeps
                // the stack captured at the original call site. The stack reflects where this
                // method runs, not where the exception is later thrown.
                e.Data[ c_sKey ] = new CallInfo();
            }
            return e;
        }

        public static CallInfo FromException( Exception e )
        {
            if ( e == null )
            {
                throw DecorateException<ArgumentNullException>( new ArgumentNullException( "e" ) );
            }
            else if ( e.Data.Contains( c_sKey ) )
            {
                return (CallInfo)e.Data[ c_sKey ];
            }
            else
            {
                // Null means the exception was never decorated.
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Lets the exception decoration be called on the exception itself.
    /// </summary>
    internal static class CallInfoExtensions
    {
        public static T DecorateException<T>( this T e ) where T : Exception
        {
            return CallInfo.DecorateException( e );
        }
    }
}

/*
 * Builds an ordered list of stack frame records, innermost call first. The list comes from an
 * existing StackTrace, from the live stack with a given number of caller frames skipped, or is
 * left empty. Each StackFrame record copies the method, file name, line and column out of a
 * diagnostics frame, or takes them from explicit, validated arguments.
 */
using System.Diagnostics;
using System.Reflection;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// CallStackInfo - CallStackInfo instances are read-only.
    /// </summary>
    class CallStackInfo : ZennorioList<CallStackInfo.StackFrame>
    {
        public CallStackInfo( StackTrace stackTrace )
        {
            Ensure.IsNotNull(stackTrace, "stackTrace");

            System.Diagnostics.StackFrame[] arrFrames = stackTrace.GetFrames();
            // Capacity is raised once to the frame count, so the list need not grow while the
            // frames are added.
            if ( Capacity < arrFrames.Length )
            {
                Capacity = arrFrames.Length;
            }

            foreach ( System.Diagnostics.StackFrame frame in arrFrames )
            {
                Add( new CallStackInfo.StackFrame( frame ) );
            }
        }

        public CallStackInfo()
            : this( 0 )
        {
        }

        public CallStackInfo( int iFramesToSkip )
        {
            Ensure.IsNonNegative(iFramesToSkip, "iFramesToSkip");

            // Increase by one since we never want to add the frame for this construtor
            ++iFramesToSkip;

            // With iFramesToSkip 1, as CallInfo passes, the start index becomes 2. Index 0 is this
            // constructor, index 1 is the caller's constructor, and recording begins at the frame
            // above them.
            StackTrace stackTrace = new StackTrace(true);
            System.Diagnostics.StackFrame[] arrFrames = stackTrace.GetFrames();

            // When the skip count reaches or exceeds the frame count, the difference is zero or
            // negative. Capacity is then left alone and the loop adds nothing, giving an empty
            // list.
            if (Capacity < (arrFrames.Length - iFramesToSkip))
            {
                Capacity = arrFrames.Length - iFramesToSkip;
            }

            for (int i = iFramesToSkip; i < arrFrames.Length; ++i)
            {
                Add(new CallStackInfo.StackFrame(arrFrames[i]));
            }
        }

        //---------------------
        #region Closed Ctors
        //---------------------

        private CallStackInfo( bool bCreateEmpty )
        {
        }

        #endregion

        //----------------
        #region Empty
        //----------------

        public static CallStackInfo Empty
        {
            // Each read returns a new list built by the private constructor, which captures no
            // frames.
            get
            {
                return new CallStackInfo( true );
            }
        }

        #endregion

        //--------------
        #region Frame
        //--------------

        /// <summary>
        /// StackFrame
        /// </summary>
        public class StackFrame
        {
            //---------------
            #region Members
            //---------------

            private MethodBase method;
            private string sFileName;
            private int iLineNumber;
            private int iColumnNumber;

            #endregion

            //------------------
            #region Construct
            //------------------

            public StackFrame( System.Diagnostics.StackFrame frame )
            {
                // Values are taken as reported. A frame without debug information gives a null
                // file name and zero line and column, which the other constructor would reject.
                Ensure.IsNotNull( frame, "frame" );

                method = frame.GetMethod();
                sFileName = frame.GetFileName();
                iLineNumber = frame.GetFileLineNumber();
                iColumnNumber = frame.GetFileColumnNumber();
            }

            public StackFrame(MethodBase method, string sFileName, int iLineNumber, int iColumnNumber)
            {
                Ensure.IsNotNull(method, "method");
                // Line and column must be above zero. The file name may be null but, when given,
                // must pass the empty and hollow checks.
                Ensure.IsPositive(iLineNumber, "iLineNumber");
                Ensure.IsPositive(iColumnNumber, "iColumnNumber");

                if ( sFileName != null )
                {
                    Ensure.IsNotEmpty(sFileName, "sFileName");
                    Ensure.IsNotHollow(sFileName, "sFileName");
                }

                this.method = method;
                this.sFileName = sFileName;
                this.iLineNumber = iLineNumber;
                this.iColumnNumber = iColumnNumber;
            }

            #endregion

            //--------------------------
            #region Property Accessors
            //--------------------------

            public MethodBase Method
            {
                get
                {
                    return method;
                }
            }

            public string FileName
            {
                get
                {
                    return sFileName;
                }
            }
            
            public int LineNumber
            {
                get
                {
                    return iLineNumber;
                }
            }
            
            public int ColumnNumber
            {
                get
                {
                    return iColumnNumber;
                }
            }

            #endregion
        }

        #endregion
    }
}

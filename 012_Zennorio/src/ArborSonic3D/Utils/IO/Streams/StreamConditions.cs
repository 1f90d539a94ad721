/*
 * Holds shared validation conditions that Ensure.That runs against a stream to check that it is
 * open, closed, or not at its end. A failed check throws StreamClosedException,
 * StreamOpenException or EndOfStreamException, with the caller's id placed in the message. Each
 * condition lets a null stream pass without throwing.
 */
using Zennorio.ArborSonic3D.Utils.IO.Streams;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal class StreamConditions
    {
        private class IsOpenCondition : IValidationCondition<IStreamBase>
        {
            public void Test(IStreamBase value, string id)
            {
                // Null passes this test; callers in these files that must reject null, such as
                // DemuxOutputStream.Insert, call Ensure.IsNotNull first.
                if ((value != null) && (!value.IsOpen))
                {
                    throw new StreamClosedException(string.Format("The stream \"{0}\" has already been closed (or hasn't been opened yet).", id));
                }
            }
        }

        private class IsClosedCondition : IValidationCondition<IStreamBase>
        {
            public void Test(IStreamBase value, string id)
            {
                if ((value != null) && value.IsOpen)
                {
                    throw new StreamOpenException(string.Format("The stream \"{0}\" has already been opened.", id));
                }
            }
        }

        private class IsNotAtEndCondition : IValidationCondition<IInputStreamBase>
        {
            public void Test(IInputStreamBase value, string id)
            {
                // This depends on the stream's own IsAtEnd; TextReaderStream reports false when it
                // was not told the reader can seek, so this check never fires there.
                if ((value != null) && value.IsAtEnd)
                {
                    throw new System.IO.EndOfStreamException(string.Format("The stream \"{0}\" has already reached it's end.", id));
                }
            }
        }

        /// <summary>
        /// The conditions keep no state, so one static instance of each is shared by every caller.
        /// </summary>
        private static IsOpenCondition isOpenCondition = new IsOpenCondition();
        private static IsClosedCondition isClosedCondition = new IsClosedCondition();
        private static IsNotAtEndCondition isNotAtEndCondition = new IsNotAtEndCondition();

        public static IValidationCondition<IStreamBase> IsOpen
        {
            get { return isOpenCondition; }
        }

        public static IValidationCondition<IStreamBase> IsClosed
        {
            get { return isClosedCondition; }
        }

        public static IValidationCondition<IInputStreamBase> IsNotAtEnd
        {
            get { return isNotAtEndCondition; }
        }
    }
}

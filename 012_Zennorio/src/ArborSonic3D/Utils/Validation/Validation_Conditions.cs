using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// Argument exception type for a value judged empty.
    /// </summary>
    class ArgumentEmptyException : ArgumentException
    {
        public ArgumentEmptyException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentEmptyException"/> class.
        /// </summary>
        /// <param name="sMessage">
        /// The message.
        /// </param>
        public ArgumentEmptyException(string sMessage) : base(sMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentEmptyException"/> class.
        /// </summary>
        /// <param name="sMessage">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public ArgumentEmptyException(string sMessage, Exception innerException) : base(sMessage, innerException)
        {
        }
    }

    /// <summary>
    /// Argument exception type for a value judged hollow.
    /// </summary>
    class ArgumentHollowException : ArgumentException
    {
        public ArgumentHollowException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentHollowException"/> class.
        /// </summary>
        /// <param name="sMessage">
        /// The message.
        /// </param>
        public ArgumentHollowException(string sMessage) : base(sMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentHollowException"/> class.
        /// </summary>
        /// <param name="sMessage">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public ArgumentHollowException(string sMessage, Exception innerException) : base(sMessage, innerException)
        {
        }
    }

    /// <summary>
    /// Argument exception type for a value judged too long.
    /// </summary>
    class ArgumentLengthyException : ArgumentException
    {
        public ArgumentLengthyException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentLengthyException"/> class.
        /// </summary>
        /// <param name="sMessage">
        /// The message.
        /// </param>
        public ArgumentLengthyException(string sMessage) : base(sMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentLengthyException"/> class.
        /// </summary>
        /// <param name="sMessage">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public ArgumentLengthyException(string sMessage, Exception innerException) : base(sMessage, innerException)
        {
        }
    }

    /// <summary>
    /// Shared stateless conditions that require a boolean argument to be true or false.
    /// </summary>
    class BooleanConditions
    {

        public static IValidationCondition<bool> IsTrue => trueCondition;
        public static IValidationCondition<bool> IsFalse => falseCondition;
        /// <summary>
        /// These fields must keep their initializers; IsTrue and IsFalse return them directly.
        /// </summary>
        private static TrueCondition trueCondition = new TrueCondition();
        private static FalseCondition falseCondition = new FalseCondition();

        private class TrueCondition : IValidationCondition<bool>
        {

            public void Test(bool value, string id)
            {
                if (!value)
                {
                    // The message quotes the argument's id, not its value, which is already
                    // implied by the condition that failed.
                    throw new ArgumentException(string.Format("The bool value \"{0}\" is false!", id));
                }
            }
        }

        private class FalseCondition : IValidationCondition<bool>
        {

            public void Test(bool value, string id)
            {
                if (value)
                {
                    throw new ArgumentException(string.Format("The bool value \"{0}\" is true!", id));
                }
            }
        }
    }
}

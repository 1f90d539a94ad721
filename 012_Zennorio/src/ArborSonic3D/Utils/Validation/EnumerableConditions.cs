using System.Collections;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// This class contains conditions which are only and exclusively intended to be used for <c><i>IEnumerables</i></c>.
    /// These are typically but not exclusively used for <c><i>IEnumerable&lt;T&gt;</i></c>.
    /// </summary>
    class EnumerableConditions
    {
        /// <summary>
        /// A singleton for the condition of an assertion where the <c>IEnumerable</c> has at least one valid element.
        /// </summary>
        public static IValidationCondition<IEnumerable> IsNotEmpty
        {
            get
            {
                return s_notEmptyCondition;
            }
        }
        /// <summary>
        /// A singleton for the condition of an assertion where the <c>IEnumerable</c> does not contain a <c>null</c> element.
        /// </summary>
        public static IValidationCondition<IEnumerable> IsNotLengthy
        {
            get
            {
                return s_notLengthyCondition;
            }
        }
        /// <summary>
        /// A singleton for the condition of an assertion where the <c>IEnumerable</c> contains at least one non-<c>null</c> element.
        /// </summary>
        public static IValidationCondition<IEnumerable> IsNotHollow
        {
            get
            {
                return s_notHollowCondition;
            }
        }

        /// <summary>
        /// These instances hold no state, so one shared instance per condition serves every caller.
        /// </summary>
        private static NotEmptyCondition s_notEmptyCondition = new NotEmptyCondition();
        private static NotLengthyCondition s_notLengthyCondition = new NotLengthyCondition();
        private static NotHollowCondition s_notHollowCondition = new NotHollowCondition();

        private class NotEmptyCondition : IValidationCondition<IEnumerable>
        {
            public void Test(IEnumerable value, string id)
            {
                // A null enumeration passes this check and the other two, so null must be rejected
                // by a separate condition.
                if (value != null)
                {
                    IEnumerator enumerator = value.GetEnumerator();
                    // Only the first element is fetched, and a null element still counts as
                    // present. A lazily produced sequence is started once by this check.
                    if (!enumerator.MoveNext())
                    {
                        throw new ArgumentEmptyException(string.Format("The enumeration provided (\"{0}\") is empty!", id));
                    }
                }
            }
        }
        private class NotLengthyCondition : IValidationCondition<IEnumerable>
        {
            public void Test(IEnumerable value, string id)
            {
                if (value != null)
                {
                    bool hasNull = false;
                    // pos is the zero-based index of the first null element. The loop stops at
                    // that first null, so later nulls are not reported.
                    int pos = 0;
                    // An empty enumeration contains no null and passes this check.
                    foreach (var elem in value)
                    {
                        if (elem == null)
                        {
                            hasNull = true;
                            break;
                        }
                        pos++;
                    }

                    if (hasNull)
                    {
                        throw new ArgumentLengthyException(string.Format(
                            "The enumeration provided (\"{0}\") is lengthy! (null item found at: {1})", id, pos));
                    }
                }
            }
        }
        private class NotHollowCondition : IValidationCondition<IEnumerable>
        {
            public void Test(IEnumerable value, string id)
            {
                if (value != null)
                {
                    bool hasNonNull = false;
                    // The whole sequence is walked until a non-null element is found. An empty
                    // enumeration has none, so it fails here as hollow.
                    foreach (var elem in value)
                    {
                        if (elem != null)
                        {
                            hasNonNull = true;
                            break;
                        }
                    }

                    if (!hasNonNull)
                    {
                        throw new ArgumentHollowException(string.Format("The enumeration provided (\"{0}\") is hollow!", id));
                    }
                }
            }
        }
    }
}

/*
 * Supplies null, equality and reference-identity checks for any type T as stateless conditions,
 * each created once in a static field and exposed through a property typed as an
 * IValidationCondition. Because the class is generic, each closed type such as
 * ObjectConditions<string> gets its own set of instances. Each Test returns when its rule holds
 * and throws otherwise, and the failure text names only the ids involved, never the values.
 * Equality comes either from EqualityComparer<T>.Default or from a comparer the caller passes in,
 * while the Same rules compare references only.
 */
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Validation
{

    internal class ObjectConditions<T>
    {
        static NullCondition nullCondition = new NullCondition();
        public static IValidationCondition<T> IsNull
        {
            get { return nullCondition; }
        }

        static NotNullCondition notNullCondition = new NotNullCondition();
        public static IValidationCondition<T> IsNotNull
        {
            get { return notNullCondition; }
        }

        static EqualCondition equalCondition = new EqualCondition();
        public static IValidationCondition<T, T> IsEqualTo
        {
            get { return equalCondition; }
        }

        static NotEqualCondition notEqualCondition = new NotEqualCondition();
        public static IValidationCondition<T, T> IsNotEqualTo
        {
            get { return notEqualCondition; }
        }

        /// <summary>
        /// Comparer rules take the comparer as a third argument after the compared value, so the
        /// caller controls what equal means.
        /// </summary>
        static EqualComparerCondition equalComparerCondition = new EqualComparerCondition();
        public static IValidationCondition<T, T, IEqualityComparer<T>> IsEqualToUsingComparer
        {
            get { return equalComparerCondition; }
        }

        static NotEqualComparerCondition notEqualComparerCondition = new NotEqualComparerCondition();
        public static IValidationCondition<T, T, IEqualityComparer<T>> IsNotEqualToUsingComparer
        {
            get { return notEqualComparerCondition; }
        }

        static SameCondition sameCondition = new SameCondition();
        public static IValidationCondition<T, T> IsSameAs
        {
            get { return sameCondition; }
        }

        static NotSameCondition notSameCondition = new NotSameCondition();
        public static IValidationCondition<T, T> IsNotSameAs
        {
            get { return notSameCondition; }
        }

        class NotNullCondition : IValidationCondition<T>
        {
            public void Test(T value, string id)
            {
                // For a non-nullable value type T, comparing with null is always false, so this
                // never throws; a Nullable<T> without a value does compare equal to null. The id
                // is passed as the exception's parameter name.
                if (value == null)
                {
                    throw new System.ArgumentNullException(id);
                }
            }
        }

        class NullCondition : IValidationCondition<T>
        {
            public void Test(T value, string id)
            {
                // For a non-nullable value type T this comparison is always true, so every such
                // value throws.
                if (value != null)
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is not null!", id));
                }
            }
        }

        class EqualCondition : IValidationCondition<T, T>
        {
            public void Test(T value, string id, T param, string p_id)
            {
                // The default comparer uses IEquatable<T> when T implements it and object.Equals
                // otherwise, and it treats two nulls as equal, so null against null passes.
                if (!EqualityComparer<T>.Default.Equals(value, param))
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is not equal to the one provided (\"{1}\")!", id, p_id));
                }
            }
        }

        class NotEqualCondition : IValidationCondition<T, T>
        {
            public void Test(T value, string id, T param, string p_id)
            {
                if (EqualityComparer<T>.Default.Equals(value, param))
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is equal to the one provided (\"{1}\")!", id, p_id));
                }
            }
        }

        class EqualComparerCondition : IValidationCondition<T, T, IEqualityComparer<T>>
        {
            public void Test(T value, string id, T param1, string p1_id, IEqualityComparer<T> param2, string p2_id)
            {
                // The comparer is handed to Ensure.IsNotNull under the fixed name "param2", before
                // it is used; p2_id appears only in the failure text.
                Ensure.IsNotNull(param2, "param2");

                // The comparer alone decides equality; for example,
                // StringComparer.OrdinalIgnoreCase makes "a" against "A" pass.
                if (!param2.Equals(value, param1))
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is not equal to the one provided (\"{1}\")! (using the comparer \"{2}\")", id, p1_id, p2_id));
                }
            }
        }

        class NotEqualComparerCondition : IValidationCondition<T, T, IEqualityComparer<T>>
        {
            public void Test(T value, string id, T param1, string p1_id, IEqualityComparer<T> param2, string p2_id)
            {
                Ensure.IsNotNull(param2, "param2");

                // This is the inverse of the rule above: with the same ignore-case comparer, "a"
                // against "A" throws.
                if (param2.Equals(value, param1))
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is equal to the one provided (\"{1}\")! (using the comparer \"{2}\")", id, p1_id, p2_id));
                }
            }
        }

        class NotSameCondition : IValidationCondition<T, T>
        {
            public void Test(T value, string id, T param, string p_id)
            {
                // Only identity counts, so two distinct but equal objects pass. Non-nullable value
                // types are boxed separately and are never the same, so they never throw here. Two
                // nulls count as the same and throw.
                if (ReferenceEquals(value, param))
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is the same as the one provided (\"{1}\")!", id, p_id));
                }
            }
        }

        class SameCondition : IValidationCondition<T, T>
        {
            public void Test(T value, string id, T param, string p_id)
            {
                // Non-nullable value types are boxed separately, so they always throw here; two
                // nulls count as the same and pass.
                if (!ReferenceEquals(value, param))
                {
                    throw new System.ArgumentException(string.Format("The value \"{0}\" is not the same as the one provided (\"{1}\")!", id, p_id));
                }
            }
        }
    }
}

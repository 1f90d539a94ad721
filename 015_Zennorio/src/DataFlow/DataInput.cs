/*
 * Holds a value of T with a validity flag and a Changed event. Setting Value does nothing when
 * EqualityComparer reports the new value equal. Otherwise it stores the value, recomputes IsValid
 * from Validator (valid when there is none) and raises Changed. For reference types the
 * constructor installs a non-null check, so a fresh input starts invalid; value types start valid.
 */
using System;
using System.Collections.Generic;

namespace Zennorio.DataFlow
{
    public class DataInput<T> : IDataInput<T>
    {
        public delegate bool DataEqualityComparer(T x, T y);

        Predicate<T> validator;
        public DataEqualityComparer EqualityComparer { get; set; }
        public DataInput()
        {
            EqualityComparer = new DataEqualityComparer(System.Collections.Generic.EqualityComparer<T>.Default.Equals);
            if (!typeof(T).IsValueType)
            {
                Validator = (T d) => { return d != null; };
            }
            else
            {
                IsValid = true;
            }
        }

        public Predicate<T> Validator
        {
            get
            {
                return validator;
            }
            set
            {
                validator = value;
                // Assigning a null validator leaves IsValid as it was. Otherwise validity is
                // rechecked at once, and Changed fires only when it flips, for example from true
                // to false.
                if (validator != null)
                {
                    Boolean v = validator(data);
                    if (IsValid != v)
                    {
                        IsValid = v;
                        RaiseChanged();
                    }
                }
            }
        }

        T data;
        public T Value
        {
            get
            {
                return data;
            }
            set
            {
                // With EqualityComparer set to null the comparison is never true, so every
                // assignment stores the value and raises Changed.
                if (EqualityComparer?.Invoke(data, value) != true)
                {
                    data = value;
                    IsValid = validator?.Invoke(data) ?? true;
                    RaiseChanged();
                }
            }
        }
        Object IDataInput.Value { get { return Value; } set { Value = (T)value; } }
        Object IDataProvider.Value { get { return Value; } }

        public bool IsValid { get; private set; }

        public event EventHandler Changed;
        public void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}

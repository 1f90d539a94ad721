using System;

namespace Zennorio.DataFlow
{
    /// <summary>
    /// A data container which takes a validator which may check for a minimum/maximum value
    /// for integers/float/double or any other desired constraint.
    /// 
    /// A check for
    ///   x > 10 && x < 100 would be coded as 
    /// this.Validator = x => x > 10 && x < 100;
    /// 
    /// A check for any non-null object
    ///   this.Validator = x => x != null;
    /// 
    /// A check for any non-empty string could be implemented as lambda or as static method and passed as
    ///   bool NotEmpty(string x) { return !String.IsNullOrEmpty(x); }
    ///   
    ///   this.Validator = NotEmpty;  or
    ///   this.Validator = x => !String.IsNullOrEmpty(x);
    ///   
    /// In addition a way to change a refrence object without calling the Validator is provided 
    /// This is useful if we deal with containers.
    /// 
    /// Here we need to enforce the DataInput to return valid containers (for instance an Array of a min length)
    /// but still we need to garantee that the element inside the Array might be null or cannot be created yet.
    /// In this case we init the container first, check for validity, attach an EventListener to it
    /// and whenever one of the elements changes we can raise a change without calling the Validator again since 
    /// we know that the Array and its size didn't change.
    /// 
    /// </summary>
    public class DataInput<T> : DataFlow.IDataInput<T>
    {
        public DataInput()
        {
            // Equal values do not raise Changed; setting EqualityComparer to null makes every
            // assignment raise it.
            EqualityComparer = new DataEqualityComparer(System.Collections.Generic.EqualityComparer<T>.Default.Equals);

            // default behavior is to check for non-null
            if (!typeof(T).IsValueType) 
                Validator = d => d != null;
            else
                IsValid = true; // value types are always valid
        }

        // currently set Validator
        Predicate<T> validator;
        /// <summary>
        /// Set a validator which may check for a minimum/maximum value for integers/float/double
        /// or any other desired constraint.
        /// 
        /// The default for reference types is to check for non-null
        /// and to set IsValid to true for value types
        /// </summary>
        public Predicate<T> Validator { 
            set {
                validator = value;
                if (validator != null)
                {
                    // The current data is checked at once; Changed fires only when validity
                    // changes, not on every assignment.
                    bool new_valid = validator(data);
                    if (IsValid != new_valid)
                    {
                        IsValid = new_valid;
                        RaiseChanged();
                    }
                }
            }
            get { return validator; } 
        }

        T data;

        /// <summary>
        /// A changable EqualityComparer, if null the values are always translated
        /// This prevent an infinite recursion if one data holds itself as its value
        /// </summary>
        public DataEqualityComparer EqualityComparer { get; set; }

        /// <summary>
        /// Data is true if it holds a value accepted by the Validator
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Data value
        /// 
        /// Data will not be translated if the new data is equal
        /// to the current data to prevent infinit recursions
        /// IsValid is updated by the Validator whenever the value is translated
        /// </summary>
        public T Value
        {
            set
            {
                // check if we need to translate (prevent endless loops)
                if (EqualityComparer == null || !EqualityComparer(data, value))
                {
                    data = value;
                    // Validity is recomputed only when the value is accepted as different; Changed
                    // fires even if validity did not change.
                    IsValid = validator == null || validator(data);
                    RaiseChanged();
                }
            }
            get { return data; }
        }

        /// <summary>
        /// Explicit Interface for DataFlow.IDataInput.Value
        /// This is what it's currently the best way to return the value and set it from unsafe code
        /// </summary>
        object DataFlow.IDataInput.Value 
        {
            get { return Value; } 
            // A value that is not a T throws InvalidCastException; null becomes default(T) only
            // for reference and nullable types.
            set { Value = (T)value; } 
        }

        /// <summary>
        /// Calls Value
        /// </summary>
        object DataFlow.IDataProvider.Value
        {
            get { return Value; }
        }

        /// <summary>
        /// This delegate defines a general function type for a equality comparison
        /// between two T.
        /// 
        /// A sample implementation for two floats return true if they are the same:
        /// bool FloatEqual(float x, float y) { return x == y; }
        /// 
        /// This delegate could be used to check for Array lengths:
        /// bool MyArrayCheck(MyArray x, MyArray y) { return x.Length == y.Length; }
        /// </summary>
        public delegate bool DataEqualityComparer(T x, T y);

        /// <summary>
        /// Event fired whenever the state of the data has changed
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Raise the Changed event
        /// </summary>
        public void RaiseChanged() { if (Changed != null) Changed(this, EventArgs.Empty); }

        public void ClearEventHandlers()
        {
            Changed = null;
        }
    }
}

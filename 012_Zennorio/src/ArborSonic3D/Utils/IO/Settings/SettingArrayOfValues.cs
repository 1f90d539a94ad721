/*
 * Holds an ordered list of SettingValue nodes and presents it as an array node of a settings tree
 * whose items are values. Each value's name is its index in invariant-culture digits and its
 * parent is this array. Insert, Setter and RemoveAt refresh those names and parents after each
 * change. The explicit ISettingNode collection and list members walk the same list and upcast each
 * value. SaveTo and LoadFrom move an ISettingSerializable's state into or out of one slot, and the
 * array's own name and parent change only through the internal SetNameAndParent overloads.
 */
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    public class SettingArrayOfValues : Collections.ZennorioList<SettingValue>, ISettingArray
    {
        #region Constructors

            /// <summary>
            /// Starts with an empty name and no parent.
            /// </summary>
            public SettingArrayOfValues()
            {
                sName = string.Empty;
            }

        #endregion

        #region ISettingNode implementation

            public SettingNodeType NodeType
            {
                get
                {
                    return SettingNodeType.Array;
                }
            }

            public bool IsValue
            {
                get
                {
                    return false;
                }
            }

            public bool IsObject
            {
                get
                {
                    return false;
                }
            }

            public bool IsArray
            {
                get
                {
                    return true;
                }
            }

            public ISettingNode Parent
            {
                get
                {
                    return parent;
                }
            }

            public string Name
            {
                get
                {
                    return sName;
                }
            }

            /// <summary>
            /// Recomputed by SettingValue.GetPath on every read.
            /// </summary>
            public SettingPath Path
            {
                get
                {
                    return SettingValue.GetPath(this);
                }
            }

            /// <summary>
            /// Delegates path lookup to Setting.GetNodeAt, with this array as the start.
            /// </summary>
            public ISettingNode GetNodeAt(SettingPath path)
            {
                return Setting.GetNodeAt(this, path);
            }

        #endregion

        #region ISettingArray implementation

            /// <summary>
            /// SettingConditions' array check compares ItemType against its expected item type, so
            /// this constant is what tells an array of values apart from an array of objects.
            /// </summary>
            public SettingNodeType ItemType
            {
                get
                {
                    return SettingNodeType.Value;
                }
            }

            public bool IsArrayOfValues
            {
                get
                {
                    return true;
                }
            }

            public bool IsArrayOfObjects
            {
                get
                {
                    return false;
                }
            }

            public bool IsArrayOfArrays
            {
                get
                {
                    return false;
                }
            }

        #endregion

        #region IEnumerable explicit implementation

            /// <summary>
            /// Yields each SettingValue in list order as an ISettingNode.
            /// </summary>
            IEnumerator<ISettingNode> IEnumerable<ISettingNode>.GetEnumerator()
            {
                foreach(SettingValue value in this)
                {
                    yield return value;
                }
            }

        #endregion

        #region IReadOnlyCollection explicit implementation

            bool Collections.IReadOnlyCollection<ISettingNode>.IsEmpty
            {
                get
                {
                    return IsEmpty;
                }
            }

            int Collections.IReadOnlyCollection<ISettingNode>.Count
            {
                get
                {
                    return Count;
                }
            }

            /// <summary>
            /// Allocates Count slots and fills them through the explicit CopyTo, starting from
            /// index 0.
            /// </summary>
            ISettingNode[] Collections.IReadOnlyCollection<ISettingNode>.ToArray
            {
                get
                {
                    ISettingNode[] array = new ISettingNode[Count];
                    (this as Collections.IReadOnlyCollection<ISettingNode>).CopyTo(array, 0);

                    return array;
                }
            }

            /// <summary>
            /// The short forms fill in EqualityComparer&lt;ISettingNode&gt;.Default and drop the
            /// stored item.
            /// </summary>
            bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item)
            {
                ISettingNode storedItem;
                return (this as Collections.IReadOnlyCollection<ISettingNode>).Contains(item, EqualityComparer<ISettingNode>.Default, out storedItem);
            }

            bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item, IEqualityComparer<ISettingNode> comparer)
            {
                ISettingNode storedItem;
                return (this as Collections.IReadOnlyCollection<ISettingNode>).Contains(item, comparer, out storedItem);
            }

            /// <summary>
            /// Returns the first value the comparer matches and puts that stored instance in
            /// storedItem. Otherwise it returns false and sets storedItem to null.
            /// </summary>
            bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item, IEqualityComparer<ISettingNode> comparer, out ISettingNode storedItem)
            {
                Ensure.IsNotNull(comparer, "comparer");

                foreach(SettingValue value in this)
                {
                    if(comparer.Equals(value, item))
                    {
                        storedItem = value;
                        return true;
                    }
                }

                storedItem = null;
                return false;
            }

            /// <summary>
            /// Predicate form of the first-match scan; a null criteria is rejected before any
            /// scanning.
            /// </summary>
            bool Collections.IReadOnlyCollection<ISettingNode>.Contains(Predicate<ISettingNode> criteria, out ISettingNode storedItem)
            {
                Ensure.IsNotNull(criteria, "criteria");

                foreach(SettingValue value in this)
                {
                    if(criteria(value))
                    {
                        storedItem = value;
                        return true;
                    }
                }

                storedItem = null;
                return false;
            }

            /// <summary>
            /// Deferred: values are tested as the result is enumerated, and the comparer null check
            /// runs at the first MoveNext.
            /// </summary>
            IEnumerable<ISettingNode> Collections.IReadOnlyCollection<ISettingNode>.FindAll(ISettingNode item, IEqualityComparer<ISettingNode> comparer)
            {
                Ensure.IsNotNull(comparer, "comparer");

                foreach(SettingValue value in this)
                {
                    if(comparer.Equals(item, value))
                        yield return value;
                }
            }

            /// <summary>
            /// Example: with Count 2 and a destination of length 4, index 2 is accepted because 2 +
            /// 2 = 4, and slots 2 and 3 are filled; index 3 is rejected because 3 + 2 &gt; 4.
            /// </summary>
            void Collections.IReadOnlyCollection<ISettingNode>.CopyTo(ISettingNode[] array, int iArrayIndex)
            {
                Ensure.IsNotNull(array, "array");
                Ensure.IsInRange(iArrayIndex, "iArrayIndex", 0, "0", (array.Length - 1), "array.Length - 1");

                int iCnt = Count;
                Ensure.IsLessThanOrEqualTo((iArrayIndex + iCnt), "iArrayIndex + iCnt", array.Length, "array.Length");

                if(iCnt == 0)
                    return;

                int index = iArrayIndex;
                int _iCnt = 0;
                foreach(SettingValue item in this)
                {
                    // Stops after the Count captured above, even if the enumeration would yield
                    // more.
                    if(_iCnt >= iCnt)
                        return;

                    array[index] = item;

                    ++index;
                    ++_iCnt;
                }
            }

            void Collections.IReadOnlyCollection<ISettingNode>.CopyTo(Array array, int iArrayIndex)
            {
                // A copy into a non-generic Array is left to the list's own CopyTo overload.
                CopyTo(array, iArrayIndex);
            }

        #endregion

        #region IReadOnlyList explicit implementation

            /// <summary>
            /// First and Last expose the list's own properties, typed as ISettingNode.
            /// </summary>
            ISettingNode Collections.IReadOnlyList<ISettingNode>.First
            {
                get
                {
                    return First;
                }
            }

            ISettingNode Collections.IReadOnlyList<ISettingNode>.Last
            {
                get
                {
                    return Last;
                }
            }

            ISettingNode Collections.IReadOnlyList<ISettingNode>.this[int iIndex]
            {
                get
                {
                    return this[iIndex];
                }
            }

            int Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item)
            {
                return (this as Collections.IReadOnlyList<ISettingNode>).IndexOf(item, 0, EqualityComparer<ISettingNode>.Default);
            }

            int Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, IEqualityComparer<ISettingNode> comparer)
            {
                return (this as Collections.IReadOnlyList<ISettingNode>).IndexOf(item, 0, comparer);
            }

            int Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, int iStartIndex)
            {
                return (this as Collections.IReadOnlyList<ISettingNode>).IndexOf(item, iStartIndex, EqualityComparer<ISettingNode>.Default);
            }

            /// <summary>
            /// Every IndexOf overload ends here; the others supply a start of 0, the default
            /// comparer, or both.
            /// </summary>
            int Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, int iStartIndex, IEqualityComparer<ISettingNode> comparer)
            {
                return Collections.ReadOnlyListBase<ISettingNode>.DefaultIndexOf(this, item, iStartIndex, comparer);
            }

        #endregion

        #region Public methods

            /// <summary>
            /// Rejects null and any value that already has a parent.
            /// </summary>
            public override void Insert(int index, SettingValue item)
            {
                Ensure.IsNotNull(item, "item");
                Ensure.IsNull(item.Parent, "item.Parent");

                // Example: inserting at 0 into two values named "0" and "1" leaves three values,
                // which the loop below renames "0", "1" and "2", the new one included.
                base.Insert(index, item);

                // The name is set after the base insert, so if that insert throws the value keeps
                // no parent. Values after the insertion point are renamed to their new indices.
                for(int i = index; i < Count; ++i)
                    this[i].SetNameAndParent(i.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
            }

            /// <summary>
            /// Assigning a value this array already owns returns without change, and a value owned
            /// elsewhere throws a decorated ArgumentException.
            /// </summary>
            protected override void Setter(int index, SettingValue item)
            {
                Ensure.IsNotNull(item, "item");

                if(item.Parent != null)
                {
                    if(item.Parent == (this as ISettingNode))
                        return;

                    throw CallInfo
                        .DecorateException(
                            new ArgumentException("Tried to tie a node into a setting tree, while it's already a part of another tree!"));
                }

                // The new value is named and parented only after base.Setter returns.
                base.Setter(index, item);

                item.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
            }

            public override void RemoveAt(int index)
            {
                // An index outside 0..Count-1 is ignored.
                if(index < 0 || Count <= index)
                    return;

                // Captured first, since after base.RemoveAt the same index refers to the next
                // value.
                SettingValue item = this[index];
                base.RemoveAt(index);

                // The removed value is detached, so it can be inserted again elsewhere. Names of
                // later values are renumbered to match their new positions.
                item.SetNameAndParent();
                // Example: removing index 0 from three values renames the remaining two "0" and
                // "1".
                for(int i = index; i < Count; ++i)
                    this[i].SetNameAndParent(i.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
            }

            /// <summary>
            /// Creates a fresh SettingValue, places it at iIndex and returns it.
            /// </summary>
            public SettingValue Insert(int iIndex)
            {
                SettingValue arrVal = new SettingValue();

                Insert(iIndex, arrVal);

                return arrVal;
            }

            /// <summary>
            /// Inserting at 0 renames every existing value one index up.
            /// </summary>
            public SettingValue AddToFront()
            {
                return Insert(0);
            }

            /// <summary>
            /// Appends at Count; Add performs the same operation.
            /// </summary>
            public SettingValue AddToBack()
            {
                return Insert(Count);
            }

            public SettingValue Add()
            {
                return Insert(Count);
            }

            /// <summary>
            /// The serializable's state must be a value node, and IsValue is checked before the
            /// cast.
            /// </summary>
            public void SaveTo(int index, ISettingSerializable obj)
            {
                Ensure.IsNotNull(obj, "obj");

                ISettingNode state = obj.SerializedState;
                Ensure.IsTrue(state.IsValue, "state.IsValue");

                SettingValue sValue = (SettingValue)state;

                // For an existing slot, the stored value is replaced unless it already is that
                // same node. At index Count, the value is appended instead.
                if(index != Count)
                {
                    SettingValue storedValue = this[index];
                    if(state == storedValue)
                        return;

                    // RemoveAt detaches the old value and renumbers the rest; Insert then links
                    // sValue at the same index and renumbers again.
                    RemoveAt(index);
                    Insert(index, sValue);
                }
                else
                {
                    Insert(index, sValue);
                }
            }

            /// <summary>
            /// Reads the value at index into obj.SerializedState, or sets null when index is at or
            /// beyond Count. Negative indices are rejected.
            /// </summary>
            public void LoadFrom(int index, ISettingSerializable obj)
            {
                Ensure.IsNonNegative(index, "index");
                Ensure.IsNotNull(obj, "obj");
                if(index < Count)
                    obj.SerializedState = this[index];
                else
                    obj.SerializedState = null;
            }

        #endregion

        #region Internal methods

            /// <summary>
            /// Names and attaches this array itself; the child names are untouched.
            /// </summary>
            internal void SetNameAndParent(string sNewName, ISettingNode newParent)
            {
                sName = sNewName;
                parent = newParent;
            }

            /// <summary>
            /// Detaches this array, leaving an empty name and no parent.
            /// </summary>
            internal void SetNameAndParent()
            {
                sName = string.Empty;
                parent = null;
            }

        #endregion

        #region Private fields

            /// <summary>
            /// The parent node while attached, and null otherwise.
            /// </summary>
            private ISettingNode parent;
            private string sName;

        #endregion
    }
}

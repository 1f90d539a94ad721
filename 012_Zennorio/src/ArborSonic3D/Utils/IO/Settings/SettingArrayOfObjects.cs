/*
 * Holds an ordered list of SettingObject nodes and presents it as an array node of a settings tree
 * whose items are objects. Each child's name is its index written in invariant-culture digits, and
 * its parent is this array. Insert, Setter and RemoveAt rewrite those names and parents after
 * every change so that names stay equal to positions. The members typed as ISettingNode are
 * explicit wrappers that walk the same list and upcast each item. SaveTo and LoadFrom move an
 * ISettingSerializable's state into or out of one slot, and the array's own name and parent change
 * only through the internal SetNameAndParent overloads.
 */
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    public class SettingArrayOfObjects : Collections.ZennorioList<SettingObject>, ISettingArray
    {
        #region Constructors

            /// <summary>
            /// Starts detached, with an empty sName and a null parent, which is the same state that
            /// SetNameAndParent() restores.
            /// </summary>
            public SettingArrayOfObjects()
            {
                sName = string.Empty;
            }

        #endregion

        #region ISettingNode implementation

            /// <summary>
            /// NodeType, the Is* flags and ItemType below are constants, so a caller that switches
            /// on the enum and a caller that tests the flags get the same answer for every
            /// instance.
            /// </summary>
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
            /// Computed on each read by SettingValue.GetPath rather than stored in a field.
            /// </summary>
            public SettingPath Path
            {
                get
                {
                    return SettingValue.GetPath(this);
                }
            }

            /// <summary>
            /// Path resolution is done entirely by Setting.GetNodeAt, starting from this array.
            /// </summary>
            public ISettingNode GetNodeAt(SettingPath path)
            {
                return Setting.GetNodeAt(this, path);
            }

        #endregion

        #region ISettingArray implementation

            public SettingNodeType ItemType
            {
                get
                {
                    return SettingNodeType.Object;
                }
            }

            public bool IsArrayOfValues
            {
                get
                {
                    return false;
                }
            }

            public bool IsArrayOfObjects
            {
                get
                {
                    return true;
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
            /// Lets the array be walked as ISettingNode values, yielding each SettingObject upcast
            /// and in list order.
            /// </summary>
            IEnumerator<ISettingNode> IEnumerable<ISettingNode>.GetEnumerator()
            {
                foreach(SettingObject obj in this)
                {
                    yield return obj;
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
            /// Builds a fresh array of exactly Count slots and fills it through the explicit CopyTo
            /// below, starting at index 0.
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
            /// Uses EqualityComparer&lt;ISettingNode&gt;.Default and discards the matched item,
            /// because the three-argument overload does the search.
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
            /// Scans in list order and stops at the first item the comparer accepts, handing that
            /// stored item back. When nothing matches, storedItem is null and the result is false.
            /// </summary>
            bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item, IEqualityComparer<ISettingNode> comparer, out ISettingNode storedItem)
            {
                Ensure.IsNotNull(comparer, "comparer");

                foreach(SettingObject value in this)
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
            /// Uses the same first-match scan as above, but a predicate decides the match instead
            /// of an item and a comparer.
            /// </summary>
            bool Collections.IReadOnlyCollection<ISettingNode>.Contains(Predicate<ISettingNode> criteria, out ISettingNode storedItem)
            {
                Ensure.IsNotNull(criteria, "criteria");

                foreach(SettingObject value in this)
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
            /// Yields every matching item, not just the first. Because this is an iterator, the
            /// null check on comparer runs only when enumeration begins, not when the method is
            /// called.
            /// </summary>
            IEnumerable<ISettingNode> Collections.IReadOnlyCollection<ISettingNode>.FindAll(ISettingNode item, IEqualityComparer<ISettingNode> comparer)
            {
                Ensure.IsNotNull(comparer, "comparer");

                foreach(SettingObject value in this)
                {
                    if(comparer.Equals(item, value))
                        yield return value;
                }
            }

            /// <summary>
            /// Requires iArrayIndex to lie inside the destination and the whole list to fit after
            /// it. Example: with Count 3 and array.Length 5, iArrayIndex 2 passes because 2 + 3 =
            /// 5, and items land in slots 2, 3 and 4; iArrayIndex 3 fails because 3 + 3 = 6 &gt; 5.
            /// </summary>
            void Collections.IReadOnlyCollection<ISettingNode>.CopyTo(ISettingNode[] array, int iArrayIndex)
            {
                Ensure.IsNotNull(array, "array");
                Ensure.IsInRange(iArrayIndex, "iArrayIndex", 0, "0", (array.Length - 1), "array.Length - 1");

                int iCnt = Count;
                Ensure.IsLessThanOrEqualTo((iArrayIndex + iCnt), "iArrayIndex + iCnt", array.Length, "array.Length");

                // An empty list writes nothing.
                if(iCnt == 0)
                    return;

                int index = iArrayIndex;
                int _iCnt = 0;
                foreach(SettingObject item in this)
                {
                    // The _iCnt guard caps the copy at the Count read before the loop, so writes
                    // stay within the slots that the length check allowed.
                    if(_iCnt >= iCnt)
                        return;

                    array[index] = item;

                    ++index;
                    ++_iCnt;
                }
            }

            void Collections.IReadOnlyCollection<ISettingNode>.CopyTo(Array array, int iArrayIndex)
            {
                // Forwards to the list's own non-generic CopyTo overload. Explicit interface
                // members cannot be called by simple name, so this call does not come back here.
                CopyTo(array, iArrayIndex);
            }

        #endregion

        #region IReadOnlyList explicit implementation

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

            /// <summary>
            /// Read-only view over the list's own indexer, which handles any out-of-range index.
            /// </summary>
            ISettingNode Collections.IReadOnlyList<ISettingNode>.this[int iIndex]
            {
                get
                {
                    return this[iIndex];
                }
            }

            /// <summary>
            /// All four IndexOf overloads funnel into the four-argument one, defaulting the start
            /// to 0 and the comparer to EqualityComparer&lt;ISettingNode&gt;.Default. That overload
            /// defers to ReadOnlyListBase.DefaultIndexOf.
            /// </summary>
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

            int Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, int iStartIndex, IEqualityComparer<ISettingNode> comparer)
            {
                return Collections.ReadOnlyListBase<ISettingNode>.DefaultIndexOf(this, item, iStartIndex, comparer);
            }

        #endregion

        #region Public methods

            /// <summary>
            /// Only a non-null object that has no parent can be inserted, so one node is never
            /// linked under two parents through this method.
            /// </summary>
            public override void Insert(int index, SettingObject item)
            {
                Ensure.IsNotNull(item, "item");
                Ensure.IsNull(item.Parent, "item.Parent");

                base.Insert(index, item);

                // The name is set after the base insert, so if that insert throws the item keeps
                // no parent. Items after the insertion point are then renumbered.
                item.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
                // Example: inserting at 1 into a list of three moves the old items 1 and 2 to
                // positions 2 and 3, and this loop renames them "2" and "3".
                for(int i = index + 1; i < Count; ++i)
                    this[i].SetNameAndParent(i.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
            }

            /// <summary>
            /// Replaces the item at iIndex. A node already parented by this array returns without
            /// change, whatever index it sits at, and a node parented elsewhere is rejected with a
            /// decorated ArgumentException.
            /// </summary>
            protected override void Setter(int iIndex, SettingObject item)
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

                // The old item is captured before the base setter overwrites it. An index outside
                // 0..Count-1 leaves nothing to detach, and base.Setter decides what happens.
                SettingObject oldItem = (iIndex >= 0 && iIndex < Count) ? this[iIndex] : null;

                base.Setter(iIndex, item);

                // The replaced object is detached so that it can be attached elsewhere later.
                if(oldItem != null)
                    oldItem.SetNameAndParent();

                // The new item is named only after base.Setter returns, so a failed assignment
                // leaves it detached.
                item.SetNameAndParent(iIndex.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
            }

            public override void RemoveAt(int index)
            {
                // Out-of-range indices are ignored without throwing.
                if(index < 0 || Count <= index)
                    return;

                // The item is read before removal because afterwards this[index] holds its
                // successor.
                SettingObject item = this[index];
                base.RemoveAt(index);

                // The removed item is detached, so it can be inserted again elsewhere. Names of
                // later items are renumbered here.
                item.SetNameAndParent();
                // Example: removing index 1 from four items shifts the old items 2 and 3 down, and
                // they are renamed "1" and "2".
                for(int i = index; i < Count; ++i)
                    this[i].SetNameAndParent(i.ToString(CultureInfo.InvariantCulture), this as ISettingNode);
            }

            /// <summary>
            /// Creates an empty SettingObject, links it in at iIndex through Insert, and returns it
            /// so the caller can fill it.
            /// </summary>
            public SettingObject Insert(int iIndex)
            {
                SettingObject obj = new SettingObject();

                Insert(iIndex, obj);

                return obj;
            }

            public SettingObject AddToFront()
            {
                return Insert(0);
            }

            /// <summary>
            /// AddToBack and Add both append by inserting at Count, so the renumbering loop in
            /// Insert has no later items to visit.
            /// </summary>
            public SettingObject AddToBack()
            {
                return Insert(Count);
            }

            public SettingObject Add()
            {
                return Insert(Count);
            }

            /// <summary>
            /// Stores obj's serialized state at index, or appends it when index equals Count. The
            /// state must report IsObject before it is cast to SettingObject.
            /// </summary>
            public void SaveTo(int index, ISettingSerializable obj)
            {
                Ensure.IsNotNull(obj, "obj");

                ISettingNode state = obj.SerializedState;
                Ensure.IsTrue(state.IsObject, "state.IsObject");

                SettingObject sObj = (SettingObject)state;

                if(index != Count)
                {
                    SettingObject storedSObj = this[index];
                    // If the slot already holds that very node, nothing changes.
                    if(state == storedSObj)
                        return;

                    // The parent check runs before RemoveAt, so a state owned by another tree
                    // fails while the old item is still in place.
                    Ensure.IsNull(sObj.Parent, "sObj.Parent");
                    // Replacement is done as remove then insert, so those overrides detach the old
                    // item and name the new one.
                    RemoveAt(index);
                    Insert(index, sObj);
                }
                else
                {
                    Insert(index, sObj);
                }
            }

            /// <summary>
            /// Hands the object at index to obj as its serialized state. An index at or past Count
            /// gives it null, and a negative index throws.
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
            /// Sets this array's own name and parent; the children's names are not touched.
            /// </summary>
            internal void SetNameAndParent(string sNewName, ISettingNode newParent)
            {
                sName = sNewName;
                parent = newParent;
            }

            /// <summary>
            /// Detaches this array by restoring the state the constructor set up.
            /// </summary>
            internal void SetNameAndParent()
            {
                sName = string.Empty;
                parent = null;
            }

        #endregion

        #region Private fields

            /// <summary>
            /// Null while the array is detached, and the parent node otherwise.
            /// </summary>
            private ISettingNode parent;
            private string sName;

        #endregion
    }
}

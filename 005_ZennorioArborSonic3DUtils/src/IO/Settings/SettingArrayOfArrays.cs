/*
 * Holds an ordered list of setting arrays as one array node of a setting tree, keeping each
 * child's name equal to its index and its parent pointing here. Insert, Setter and RemoveAt attach
 * or detach children through the concrete child types' SetNameAndParent. They then renumber every
 * child that shifted, so node names keep matching their positions. The explicit
 * IReadOnlyCollection and IReadOnlyList members expose the same children as ISettingNode for code
 * that walks the tree generically. Helper methods create and insert empty child arrays, fetch
 * children by concrete type, and move state between this array and ISettingSerializable objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings {
    public class SettingArrayOfArrays :
        ZennorioList<ISettingArray>,
        ISettingArray,
        ISettingNode,
        Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>,
        Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>,
        IEnumerable<ISettingNode>
    {
        /// <summary>
        /// Name under the parent: the index as invariant text while attached, empty while detached.
        /// </summary>
        string sName;
        /// <summary>
        /// Null while detached. Only SetNameAndParent changes it, and the containing node calls
        /// that.
        /// </summary>
        ISettingNode parent;

        /// <summary>
        /// A new instance has an empty name and no parent, so it can be inserted into a tree.
        /// </summary>
        public SettingArrayOfArrays() {
            sName = string.Empty;
        }






        public SettingNodeType NodeType {
            get {
            return SettingNodeType.Array;
            }
        }





        public bool IsValue {
            get {
            return false;
            }
        }





        public bool IsObject {
            get {
            return false;
            }
        }




        public bool IsArray {
            get {
            return true;
            }
        }





        public ISettingNode Parent {
            get {
            return parent;
            }
        }



        public string Name {
            get {
            return sName;
            }
        }



        /// <summary>
        /// Built on every read from the current names and parents, so it reflects any renumbering.
        /// </summary>
        public SettingPath Path {
            get {
            return SettingValue.GetPath(this);
            }
        }




        /// <summary>
        /// Resolves the path relative to this node with the same rules as Setting.GetNodeAt,
        /// including "." and "..".
        /// </summary>
        public ISettingNode GetNodeAt(SettingPath path) {
            return Setting.GetNodeAt(this, path);
        }



        /// <summary>
        /// Setting.Clone reads this to build a SettingArrayOfArrays copy.
        /// </summary>
        public SettingNodeType ItemType {
            get {
            return SettingNodeType.Array;
            }
        }





        public bool IsArrayOfValues {
            get {
            return false;
            }
        }





        public bool IsArrayOfObjects {
            get {
            return false;
            }
        }




        public bool IsArrayOfArrays {
            get {
            return true;
            }
        }



        /// <summary>
        /// Re-yields each stored child, typed as ISettingNode.
        /// </summary>
        IEnumerator<ISettingNode> IEnumerable<ISettingNode>.GetEnumerator() {
            foreach (ISettingArray item in this) {
                yield return item;
            }
        }

        bool Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.IsEmpty {
            get {
            return IsEmpty;
            }
        }

        int Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.Count {
            get {
            return Count;
            }
        }

        /// <summary>
        /// An empty result returns early because CopyTo requires iArrayIndex to be at most
        /// array.Length - 1. That check fails for a zero-length array.
        /// </summary>
        ISettingNode[] Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.ToArray {
            get {
                ISettingNode[] array = new ISettingNode[Count];
                if (array.Length == 0) {
                    return array;
                }
                ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>)this).CopyTo(array, 0);
                return array;
            }
        }

        bool Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item) {
            ISettingNode storedItem;
            return ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>)this).Contains(item, EqualityComparer<ISettingNode>.Default, out storedItem);
        }

        bool Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item, IEqualityComparer<ISettingNode> comparer) {
            ISettingNode storedItem;
            return ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>)this).Contains(item, comparer, out storedItem);
        }

        /// <summary>
        /// Linear search in list order. The first child the comparer matches is returned through
        /// storedItem; otherwise storedItem is null.
        /// </summary>
        bool Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item, IEqualityComparer<ISettingNode> comparer, out ISettingNode storedItem) {
            Ensure.IsNotNull(comparer, nameof(comparer));
            foreach (ISettingArray element in this) {
                if (comparer.Equals(element, item)) {
                    storedItem = element;
                    return true;
                }
            }
            storedItem = null;
            return false;
        }

        /// <summary>
        /// The same linear search, with a predicate instead of a comparer.
        /// </summary>
        bool Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.Contains(Predicate<ISettingNode> criteria, out ISettingNode storedItem) {
            Ensure.IsNotNull(criteria, nameof(criteria));
            foreach (ISettingArray element in this) {
                if (criteria(element)) {
                    storedItem = element;
                    return true;
                }
            }
            storedItem = null;
            return false;
        }

        /// <summary>
        /// As an iterator, this runs the comparer check only when enumeration starts, not at the
        /// call. Every matching child is yielded in list order.
        /// </summary>
        IEnumerable<ISettingNode> Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.FindAll(ISettingNode item, IEqualityComparer<ISettingNode> comparer) {
            Ensure.IsNotNull(comparer, nameof(comparer));
            foreach (ISettingArray element in this) {
                if (comparer.Equals(item, element)) {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// iArrayIndex must lie inside the array and leave room for all Count children. With 3
        /// children and an array of length 5, the start may be 0 to 2. Children are written in
        /// enumeration order, and the counter stops the copy after Count items.
        /// </summary>
        void Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.CopyTo(ISettingNode[] array, int iArrayIndex) {
            Ensure.IsNotNull(array, nameof(array));
            Ensure.IsInRange(iArrayIndex, nameof(iArrayIndex), 0, "0", array.Length - 1, "array.Length - 1");
            int iCnt = Count;
            Ensure.IsLessThanOrEqualTo(iArrayIndex + iCnt, "iArrayIndex + iCnt", array.Length, "array.Length");
            if (iCnt == 0) {
                return;
            }

            int iTarget = iArrayIndex;
            int iCopied = 0;
            foreach (ISettingArray element in this) {
                if (iCopied >= iCnt) {
                    return;
                }
                array[iTarget] = element;
                ++iTarget;
                ++iCopied;
            }
        }

        void Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyCollection<ISettingNode>.CopyTo(Array array, int iArrayIndex) {
            CopyTo(array, iArrayIndex);
        }

        ISettingNode Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.First {
            get {
            return First;
            }
        }

        ISettingNode Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.Last {
            get {
            return Last;
            }
        }

        ISettingNode Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.this[int iIndex] {
            get {
            return this[iIndex];
            }
        }

        int Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item) {
            return ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>)this).IndexOf(item, 0, EqualityComparer<ISettingNode>.Default);
        }

        int Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, IEqualityComparer<ISettingNode> comparer) {
            return ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>)this).IndexOf(item, 0, comparer);
        }

        int Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, int iStartIndex) {
            return ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>)this).IndexOf(item, iStartIndex, EqualityComparer<ISettingNode>.Default);
        }

        /// <summary>
        /// Every IndexOf overload ends here. The default comparer is used when none is given, and
        /// the search starts at 0 when no start index is given.
        /// </summary>
        int Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, int iStartIndex, IEqualityComparer<ISettingNode> comparer) {
            return ReadOnlyListBase<ISettingNode>.DefaultIndexOf(this, item, iStartIndex, comparer);
        }






        /// <exception cref="Exception">When any of the previously added elements of the collection is equal to <paramref name="item"/>.</exception>
        public override void Insert(int index, ISettingArray item) {
            // The item must not belong to any tree yet, so an item that already has a parent fails
            // here.
            Ensure.IsNotNull(item, nameof(item));
            Ensure.IsNull(item.Parent, "item.Parent");
            // SetNameAndParent is defined on each concrete array type, so the item is cast
            // according to its ItemType. The new child is named by its index; inserting at 1 into
            // three children names it "1".
            switch (item.ItemType) {
                case SettingNodeType.Value:
                {
                    var o = (SettingArrayOfValues)item;
                    base.Insert(index, item);
                    o.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this);
                    break;
                }
                case SettingNodeType.Object:
                {
                    var o = (SettingArrayOfObjects)item;
                    base.Insert(index, item);
                    o.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this);
                    break;
                }
                case SettingNodeType.Array:
                {
                    var o = (SettingArrayOfArrays)item;
                    base.Insert(index, item);
                    o.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this);
                    break;
                }
            }
            // Children after the insertion point have moved up by one, so their names are
            // rewritten. In the example, the old "1" becomes "2" and the old "2" becomes "3".
            RenameFrom(index + 1);
        }






        /// <summary>
        /// Replaces the child at index. An item already parented here leaves the list unchanged,
        /// and one parented elsewhere throws.
        /// </summary>
        protected override void Setter(int index, ISettingArray item) {
            Ensure.IsNotNull(item, nameof(item));

            if (item.Parent != null) {
                if (item.Parent == this) {
                    // Intentionally left empty
                } else {
                    throw CallInfo.DecorateException(new ArgumentException("Tried to tie a node into a setting tree, while it's already a part of another tree!"));
                }
            } else {
                // When index is at or past Count, there is no previous child to detach.
                ISettingArray original = index < this.Count ? this[index] : null;
                switch (item.ItemType) {
                    case SettingNodeType.Value:
                    {
                        var o = (SettingArrayOfValues)item;
                        base.Setter(index, item);
                        o.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this);
                        break;
                    }
                    case SettingNodeType.Object:
                    {
                        var o = (SettingArrayOfObjects)item;
                        base.Setter(index, item);
                        o.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this);
                        break;
                    }
                    case SettingNodeType.Array:
                    {
                        var o = (SettingArrayOfArrays)item;
                        base.Setter(index, item);
                        o.SetNameAndParent(index.ToString(CultureInfo.InvariantCulture), this);
                        break;
                    }
                }
                // The replaced child is detached only after the new one is in place. Its name is
                // cleared and its parent set to null, so it can join another tree.
                if (original != null) {
                    SetChildNameAndParent(original, string.Empty, null);
                }
            }
        }





        /// <exception cref="Exception">When <paramref name="index"/> is outside the bounds (see Count property).</exception>
        public override void RemoveAt(int index) {
            Ensure.IsInRange(index, nameof(index), 0, "0", this.Count - 1, "this.Count-1");
            // The child is read before removal so it can still be detached after the base list
            // drops it.
            ISettingArray item = this[index];
            switch (item.ItemType) {
                case SettingNodeType.Value:
                {
                    var o = (SettingArrayOfValues)item;
                    base.RemoveAt(index);
                    o.SetNameAndParent();
                    break;
                }
                case SettingNodeType.Object:
                {
                    var o = (SettingArrayOfObjects)item;
                    base.RemoveAt(index);
                    o.SetNameAndParent();
                    break;
                }
                case SettingNodeType.Array:
                {
                    var o = (SettingArrayOfArrays)item;
                    base.RemoveAt(index);
                    o.SetNameAndParent();
                    break;
                }
            }
            // Children from index onward have moved down by one. Removing "0" of three renames the
            // old "1" and "2" to "0" and "1".
            RenameFrom(index);
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfValues InsertArrayOfValues(int iIndex) {
            // Creates an empty array of values, attaches it at iIndex through Insert (which names
            // it and renumbers later children), and returns it for filling.
            SettingArrayOfValues item = new SettingArrayOfValues();
            this.Insert(iIndex, item);
            return item;
        }




        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfObjects InsertArrayOfObjects(int iIndex) {
            SettingArrayOfObjects item = new SettingArrayOfObjects();
            this.Insert(iIndex, item);
            return item;
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfArrays InsertArrayOfArrays(int iIndex) {
            SettingArrayOfArrays item = new SettingArrayOfArrays();
            this.Insert(iIndex, item);
            return item;
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfValues AddArrayOfValuesToFront() {
            // Inserting at index 0 shifts every existing child up and renames each one.
            return this.InsertArrayOfValues(0);
        }




        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfObjects AddArrayOfObjectsToFront() {
            return this.InsertArrayOfObjects(0);
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfArrays AddArrayOfArraysToFront() {
            return this.InsertArrayOfArrays(0);
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfValues AddArrayOfValuesToBack() {
            // Inserting at Count appends, so no existing child is renamed.
            return this.InsertArrayOfValues(this.Count);
        }




        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfObjects AddArrayOfObjectsToBack() {
            return this.InsertArrayOfObjects(this.Count);
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfArrays AddArrayOfArraysToBack() {
            return this.InsertArrayOfArrays(this.Count);
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfValues AddArrayOfValues() {
            return this.InsertArrayOfValues(this.Count);
        }




        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfObjects AddArrayOfObjects() {
            return this.InsertArrayOfObjects(this.Count);
        }



        /// <exception cref="Exception">When the array does not have the given number of elements: either greater or less.</exception>
        public SettingArrayOfArrays AddArrayOfArrays() {
            return this.InsertArrayOfArrays(this.Count);
        }





        /// <exception cref="Exception">When <paramref name="iIndex"/> is outside the bounds (see Count property).</exception>
        /// <exception cref="InvalidCastException">When SettingNodeType of the node is different to this command's needs: <see cref="ISettingArray.ItemType"/>.</exception>
        public SettingArrayOfValues GetArrayOfValues(int iIndex) {
            // The cast throws InvalidCastException when the child at iIndex holds a different item
            // type.
            return (SettingArrayOfValues)this[iIndex];
        }






        /// <exception cref="Exception">When <paramref name="iIndex"/> is outside the bounds (see Count property).</exception>
        /// <exception cref="InvalidCastException">When SettingNodeType of the node is different to this command's needs: <see cref="ISettingArray.ItemType"/>.</exception>
        public SettingArrayOfObjects GetArrayOfObjects(int iIndex) {
            return (SettingArrayOfObjects)this[iIndex];
        }






        /// <exception cref="Exception">When <paramref name="iIndex"/> is outside the bounds (see Count property).</exception>
        /// <exception cref="InvalidCastException">When SettingNodeType of the node is different to this command's needs: <see cref="ISettingArray.ItemType"/>.</exception>
        public SettingArrayOfArrays GetArrayOfArrays(int iIndex) {
            return (SettingArrayOfArrays)this[iIndex];
        }






        /// <exception cref="Exception">When <paramref name="index"/> is more than the length of the array (<see cref="ZennorioList{T}.Count"/>).</exception>
        public void SaveTo(int index, ISettingSerializable obj) {
            Ensure.IsNotNull(obj, nameof(obj));
            // The object's serialized state must be an array node; anything else fails the check
            // below.
            ISettingNode serializedNode = obj.SerializedState;
            Ensure.IsTrue(serializedNode.IsArray, "state.IsArray");
            ISettingArray state = (ISettingArray)serializedNode;
            // An index equal to Count appends. Otherwise the child at index is replaced, unless it
            // already is this state. The replacement goes through RemoveAt then Insert, so the old
            // child is detached and names stay in order. Insert also requires that the state has
            // no parent yet.
            if (index != this.Count) {
                ISettingArray original = this[index];
                if ((object)state == original) {
                    return;
                }
                RemoveAt(index);
                Insert(index, state);
            } else {
                Insert(index, state);
            }
        }
















        /// <exception cref="Exception">When <paramref name="index"/> is negative.</exception>
        public void LoadFrom(int index, ISettingSerializable obj) {
            Ensure.IsNonNegative(index, nameof(index));
            Ensure.IsNotNull(obj, nameof(obj));

            // An index past the end gives the object a null state instead of throwing.
            if (index < this.Count) {
                obj.SerializedState = this[index];
            } else {
                obj.SerializedState = null;
            }
        }




        /// <summary>
        /// The containing node calls this when it attaches or renumbers this array.
        /// </summary>
        internal void SetNameAndParent(string sNewName, ISettingNode newParent) {
            this.sName = sNewName;
            this.parent = newParent;
        }

        /// <summary>
        /// Detaches this array: the name becomes empty and the parent null.
        /// </summary>
        internal void SetNameAndParent() {
            this.sName = string.Empty;
            this.parent = null;
        }

        /// <summary>
        /// Rewrites the name and parent of every child from iStart to the end, naming each by its
        /// own index.
        /// </summary>
        private void RenameFrom(int iStart) {
            for (int i = iStart; i < this.Count; ++i) {
                SetChildNameAndParent(this[i], i.ToString(CultureInfo.InvariantCulture), this);
            }
        }

        /// <summary>
        /// Dispatches on ItemType because SetNameAndParent is defined on the concrete classes, not
        /// on ISettingArray.
        /// </summary>
        private static void SetChildNameAndParent(ISettingArray item, string sNewName, ISettingNode newParent) {
            switch (item.ItemType) {
                case SettingNodeType.Value:
                    ((SettingArrayOfValues)item).SetNameAndParent(sNewName, newParent);
                    break;
                case SettingNodeType.Object:
                    ((SettingArrayOfObjects)item).SetNameAndParent(sNewName, newParent);
                    break;
                case SettingNodeType.Array:
                    ((SettingArrayOfArrays)item).SetNameAndParent(sNewName, newParent);
                    break;
            }
        }
    }
}

/*
 * Holds an ordered list of child setting arrays and keeps each stored child's name and parent link
 * in step with its slot. Insert, the indexed setter and RemoveAt check or detach children, then
 * rename the items whose index changed, so a stored child's Name is its index as an invariant
 * decimal string. Explicit interface members expose the same items as a read-only list of
 * ISettingNode. The typed Insert and Add helpers, SaveTo and LoadFrom all go through Insert and
 * RemoveAt.
 */
#region USINGS

using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Info;
using System;
using System.Collections.Generic;
using System.Globalization;
using static Zennorio.ArborSonic3D.Utils.Validation.Ensure;

#endregion

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
  public class SettingArrayOfArrays : ZennorioList<ISettingArray>, ISettingArray
  {
    /// <summary>
    /// Null while this array is detached; it is set only through SetNameAndParent.
    /// </summary>
    private ISettingNode parent;
    /// <summary>
    /// The name given by the containing node; empty while detached.
    /// </summary>
    private String sName;

    public SettingArrayOfArrays()
    {
      this.sName = String.Empty;
    }

    #region ISettingNode

    public SettingNodeType NodeType => SettingNodeType.Array;

    public Boolean IsValue => false;

    public Boolean IsObject => false;

    public Boolean IsArray => true;

    public ISettingNode Parent => this.parent;

    public string Name => this.sName;

    public SettingPath Path => SettingValue.GetPath(this);

    /// <summary>
    /// Resolves the path relative to this node; a leading root element matches only when this array
    /// has no parent.
    /// </summary>
    public ISettingNode GetNodeAt(SettingPath path) => Setting.GetNodeAt(this, path);

    #endregion
    #region ISettingArray

    public SettingNodeType ItemType => SettingNodeType.Array;

    public Boolean IsArrayOfValues => false;

    public Boolean IsArrayOfObjects => false;

    public Boolean IsArrayOfArrays => true;
    #endregion

    #region IReadOnlyList<ISettingNode>


    /// <summary>
    /// Re-yields the stored arrays as ISettingNode so the list can be walked as generic nodes.
    /// </summary>
    System.Collections.Generic.IEnumerator<ISettingNode>
      System.Collections.Generic.IEnumerable<ISettingNode>.GetEnumerator()
    {
      foreach (ISettingArray item in this) yield return item;
    }

    bool Collections.IReadOnlyCollection<ISettingNode>.IsEmpty => this.IsEmpty;

    Int32 Collections.IReadOnlyCollection<ISettingNode>.Count => this.Count;

    /// <summary>
    /// An empty list returns the empty array directly, because CopyTo requires iArrayIndex within 0
    /// .. array.Length - 1, which a zero-length array cannot satisfy.
    /// </summary>
    ISettingNode[] Collections.IReadOnlyCollection<ISettingNode>.ToArray
    {
      get
      {
        ISettingNode[] ret = new ISettingNode[this.Count];
        if (ret.Length == 0) return ret;
        ((Collections.IReadOnlyCollection<ISettingNode>)this).CopyTo(ret, 0);
        return ret;
      }
    }

    bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item)
      => ((Collections.IReadOnlyCollection<ISettingNode>)this).Contains(item,
        System.Collections.Generic.EqualityComparer<ISettingNode>.Default,
        out ISettingNode _);

    bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item,
      IEqualityComparer<ISettingNode> comparer)
      => ((Collections.IReadOnlyCollection<ISettingNode>)this).Contains(item,
        comparer, out ISettingNode _);

    /// <summary>
    /// Returns the first stored item the comparer equates with item and passes it out; storedItem
    /// is null when nothing matches. The shorter overloads reach this with the default comparer.
    /// </summary>
    bool Collections.IReadOnlyCollection<ISettingNode>.Contains(ISettingNode item,
      IEqualityComparer<ISettingNode> comparer, out ISettingNode storedItem)
    {
      IsNotNull(comparer, nameof(comparer));
      foreach (ISettingNode selfItem in this)
      {
        if (comparer.Equals(selfItem, item))
        {
          storedItem = selfItem;
          return true;
        }
      }

      storedItem = null;
      return false;
    }

    /// <summary>
    /// Same first-match scan, using a predicate instead of a comparer.
    /// </summary>
    bool Collections.IReadOnlyCollection<ISettingNode>.Contains(
      Predicate<ISettingNode> criteria, out ISettingNode storedItem)
    {
      IsNotNull(criteria, nameof(criteria));
      foreach (ISettingNode item in this)
      {
        if (criteria(item))
        {
          storedItem = item;
          return true;
        }
      }

      storedItem = null;
      return false;
    }

    /// <summary>
    /// Lazy: the comparer null check runs when enumeration starts, not at the call, and every match
    /// is yielded in list order.
    /// </summary>
    System.Collections.Generic.IEnumerable<ISettingNode>
      Collections.IReadOnlyCollection<ISettingNode>.FindAll(ISettingNode item,
        System.Collections.Generic.IEqualityComparer<ISettingNode> comparer)
    {
      IsNotNull(comparer, nameof(comparer));
      foreach (ISettingNode selfItem in this)
      {
        if (comparer.Equals(item, selfItem)) yield return selfItem;
      }
    }

    /// <summary>
    /// Copies the items in list order starting at iArrayIndex. The index must lie inside array and
    /// the whole list must fit: for example, 3 items need iArrayIndex ≤ array.Length − 3.
    /// </summary>
    void Collections.IReadOnlyCollection<ISettingNode>.CopyTo(
      ISettingNode[] array, Int32 iArrayIndex)
    {
      IsNotNull(array, nameof(array));
      IsInRange(iArrayIndex, nameof(iArrayIndex), 0, "0",
        array.Length - 1, "array.Length - 1");

      Int32 iCnt = this.Count;

      IsLessThanOrEqualTo(iArrayIndex + iCnt, "iArrayIndex + iCnt",
        array.Length, "array.Length");

      if (iCnt == 0) return;

      Int32 iAIndex = iArrayIndex;
      Int32 iIter = 0;

      foreach (ISettingArray item in this)
      {
        // Stops after the Count read before the loop.
        if (iIter >= iCnt) return;
        array[iAIndex] = item;
        iAIndex++;
        iIter++;
      }
    }

    void Collections.IReadOnlyCollection<ISettingNode>.CopyTo(Array array, Int32 iArrayIndex)
      => this.CopyTo(array, iArrayIndex);

    ISettingNode Collections.IReadOnlyList<ISettingNode>.First => this.First;

    ISettingNode Collections.IReadOnlyList<ISettingNode>.Last => this.Last;

    ISettingNode Collections.IReadOnlyList<ISettingNode>.this[Int32 iIndex] => this[iIndex];

    /// <summary>
    /// The IndexOf overloads default the start index to 0 and the comparer to
    /// EqualityComparer.Default before delegating to the full overload.
    /// </summary>
    Int32 Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item)
      => ((Collections.IReadOnlyList<ISettingNode>)this).IndexOf(item, 0,
        System.Collections.Generic.EqualityComparer<ISettingNode>.Default);

    Int32 Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item,
      IEqualityComparer<ISettingNode> comparer)
      => ((Collections.IReadOnlyList<ISettingNode>)this).IndexOf(item, 0, comparer);

    Int32 Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item, Int32 iStartIndex)
      => ((Collections.IReadOnlyList<ISettingNode>)this).IndexOf(item, iStartIndex,
        System.Collections.Generic.EqualityComparer<ISettingNode>.Default);

    Int32 Collections.IReadOnlyList<ISettingNode>.IndexOf(ISettingNode item,
      Int32 iStartIndex, IEqualityComparer<ISettingNode> comparer)
      => ReadOnlyListBase<ISettingNode>.DefaultIndexOf(
        this, item, iStartIndex, comparer);
    #endregion

    #region SERIALIZATION


    /// <summary>
    /// Only a detached item can be inserted. The name is set after base.Insert so it matches the
    /// final position. Items already stored that shift are renamed to their new index.
    /// </summary>
    public override void Insert(Int32 index, ISettingArray item)
    {
      // The item must be non-null and detached; a node already in a tree is rejected before the
      // list changes.
      IsNotNull(item, nameof(item));
      IsNull(item.Parent, nameof(item) + ".Parent");

      // Each cast to the concrete class happens before base.Insert, so a node whose ItemType does
      // not match its class fails with InvalidCastException while the list is still unchanged.
      switch (item.ItemType)
      {
        case SettingNodeType.Value:
          {
            SettingArrayOfValues corrected = (SettingArrayOfValues)item;
            base.Insert(index, item);
            corrected.SetNameAndParent(
              index.ToString(CultureInfo.InvariantCulture), this);
          }
          break;

        case SettingNodeType.Object:
          {
            SettingArrayOfObjects corrected = (SettingArrayOfObjects)item;
            base.Insert(index, item);
            corrected.SetNameAndParent(
              index.ToString(CultureInfo.InvariantCulture), this);
          }
          break;

        case SettingNodeType.Array:
          {
            SettingArrayOfArrays corrected = (SettingArrayOfArrays)item;
            base.Insert(index, item);
            corrected.SetNameAndParent(
              index.ToString(CultureInfo.InvariantCulture), this);
          }
          break;
      }

      // Items from index + 1 onward moved up a slot: inserting at 1 into ["0","1"] names the new
      // item "1" and renames the former "1" to "2".
      RenameFrom(index + 1);
    }

    /// <summary>
    /// Rewrites the name and parent of every item from iStart to the end, so each name equals the
    /// item's current index.
    /// </summary>
    private void RenameFrom(Int32 iStart)
    {
      for (Int32 i = iStart; i < this.Count; i++)
      {
        String sIndexName = i.ToString(CultureInfo.InvariantCulture);
        ISettingArray child = this[i];
        if (child is SettingArrayOfValues values) values.SetNameAndParent(sIndexName, this);
        else if (child is SettingArrayOfObjects objects) objects.SetNameAndParent(sIndexName, this);
        else if (child is SettingArrayOfArrays arrays) arrays.SetNameAndParent(sIndexName, this);
      }
    }

    /// <summary>
    /// Clears the name and parent so a removed or replaced node counts as detached and passes
    /// Insert's check again.
    /// </summary>
    private static void Detach(ISettingArray child)
    {
      if (child is SettingArrayOfValues values) values.SetNameAndParent();
      else if (child is SettingArrayOfObjects objects) objects.SetNameAndParent();
      else if (child is SettingArrayOfArrays arrays) arrays.SetNameAndParent();
    }

    /// <summary>
    /// A node under another parent throws. A node whose parent is already this array returns
    /// without any change, even when it sits at another index.
    /// </summary>
    protected override void Setter(Int32 index, ISettingArray item)
    {
      IsNotNull(item, nameof(item));

      if (item.Parent != null)
      {
        if (item.Parent == this) return;

        throw CallInfo.DecorateException(new ArgumentException("Tried to tie a node into a " +
          "setting tree, while it's already a part of another tree!"));
      }

      // The replaced item is read before base.Setter overwrites the slot; an index outside the
      // list leaves nothing to detach.
      ISettingArray oldItem = (index >= 0 && index < this.Count) ? this[index] : null;

      switch (item.ItemType)
      {
        case SettingNodeType.Value:
          {
            SettingArrayOfValues corrected = (SettingArrayOfValues)item;
            base.Setter(index, item);
            corrected.SetNameAndParent(
              index.ToString(CultureInfo.InvariantCulture), this);
          }
          break;

        case SettingNodeType.Object:
          {
            SettingArrayOfObjects corrected = (SettingArrayOfObjects)item;
            base.Setter(index, item);
            corrected.SetNameAndParent(
              index.ToString(CultureInfo.InvariantCulture), this);
          }
          break;

        case SettingNodeType.Array:
          {
            SettingArrayOfArrays corrected = (SettingArrayOfArrays)item;
            base.Setter(index, item);
            corrected.SetNameAndParent(
              index.ToString(CultureInfo.InvariantCulture), this);
          }
          break;

      }

      // The old node is detached only after the new one is tied in, so it can later be inserted
      // elsewhere.
      if (oldItem != null) Detach(oldItem);
    }

    public override void RemoveAt(Int32 index)
    {
      IsInRange(index, nameof(index), 0, "0", this.Count - 1, "this.Count-1");
      ISettingArray item = this[index];

      switch (item.ItemType)
      {
        case SettingNodeType.Value:
          {
            SettingArrayOfValues corrected = (SettingArrayOfValues)item;
            base.RemoveAt(index);
            corrected.SetNameAndParent();
          }
          break;

        case SettingNodeType.Object:
          {
            SettingArrayOfObjects corrected = (SettingArrayOfObjects)item;
            base.RemoveAt(index);
            corrected.SetNameAndParent();
          }
          break;

        case SettingNodeType.Array:
          {
            SettingArrayOfArrays corrected = (SettingArrayOfArrays)item;
            base.RemoveAt(index);
            corrected.SetNameAndParent();
          }
          break;
      }

      // Every item after the removed one moved down a slot: removing index 0 from three items
      // renames the former "1" and "2" to "0" and "1".
      RenameFrom(index);
    }

    /// <summary>
    /// Creates a new array, inserts it at iIndex and returns it already named and parented to this
    /// array.
    /// </summary>
    public SettingArrayOfValues InsertArrayOfValues(Int32 iIndex)
    {
      SettingArrayOfValues obj = new SettingArrayOfValues();
      Insert(iIndex, obj);
      return obj;
    }

    public SettingArrayOfObjects InsertArrayOfObjects(Int32 iIndex)
    {
      SettingArrayOfObjects obj = new SettingArrayOfObjects();
      Insert(iIndex, obj);
      return obj;
    }

    public SettingArrayOfArrays InsertArrayOfArrays(Int32 iIndex)
    {
      SettingArrayOfArrays obj = new SettingArrayOfArrays();
      Insert(iIndex, obj);
      return obj;
    }

    /// <summary>
    /// Inserting at 0 renames every existing item one index higher.
    /// </summary>
    public SettingArrayOfValues AddArrayOfValuesToFront()
      => InsertArrayOfValues(0);

    public SettingArrayOfObjects AddArrayOfObjectsToFront()
      => InsertArrayOfObjects(0);

    public SettingArrayOfArrays AddArrayOfArraysToFront()
      => InsertArrayOfArrays(0);

    /// <summary>
    /// Appending at Count renames no existing item; the Add helpers without ToBack do the same.
    /// </summary>
    public SettingArrayOfValues AddArrayOfValuesToBack()
      => InsertArrayOfValues(this.Count);

    public SettingArrayOfObjects AddArrayOfObjectsToBack()
      => InsertArrayOfObjects(this.Count);

    public SettingArrayOfArrays AddArrayOfArraysToBack()
      => InsertArrayOfArrays(this.Count);

    public SettingArrayOfValues AddArrayOfValues()
      => InsertArrayOfValues(this.Count);

    public SettingArrayOfObjects AddArrayOfObjects()
      => InsertArrayOfObjects(this.Count);

    public SettingArrayOfArrays AddArrayOfArrays()
      => InsertArrayOfArrays(this.Count);

    /// <summary>
    /// Casts the stored item, so an item of another array kind throws InvalidCastException.
    /// </summary>
    public SettingArrayOfValues GetArrayOfValues(Int32 iIndex)
      => (SettingArrayOfValues)this[iIndex];

    public SettingArrayOfObjects GetArrayOfObjects(Int32 iIndex)
      => (SettingArrayOfObjects)this[iIndex];

    public SettingArrayOfArrays GetArrayOfArrays(Int32 iIndex)
      => (SettingArrayOfArrays)this[iIndex];


    /// <summary>
    /// An index equal to Count appends the serialized array. Any other index replaces the stored
    /// item, unless it is the very same node, in which case nothing changes. Replacement removes
    /// and then inserts at the same index, so the names end as before. The state must be an array
    /// and detached, or IsTrue or Insert rejects it.
    /// </summary>
    public void SaveTo(Int32 index, ISettingSerializable obj)
    {
      IsNotNull(obj, nameof(obj));
      ISettingNode state = obj.SerializedState;
      IsTrue(state.IsArray, nameof(state) + ".IsArray");
      ISettingArray newItem = (ISettingArray)state;

      if (index != this.Count)
      {
        ISettingArray oldItem = this[index];
        if (state == oldItem) return;
        this.RemoveAt(index);
      }
      this.Insert(index, newItem);
    }

    /// <summary>
    /// Hands obj the stored node itself; an index at or past Count hands it null, and negative
    /// indices are rejected.
    /// </summary>
    public void LoadFrom(Int32 index, ISettingSerializable obj)
    {
      IsNonNegative(index, nameof(index));
      IsNotNull(obj, nameof(obj));

      if (index < this.Count)
      { obj.SerializedState = this[index]; }
      else { obj.SerializedState = null; }
    }

    /// <summary>
    /// Sets both fields without checks; callers keep the name equal to the index within the new
    /// parent.
    /// </summary>
    internal void SetNameAndParent(String sNewName, ISettingNode newParent)
    {
      this.sName = sNewName;
      this.parent = newParent;
    }

    internal void SetNameAndParent()
    {
      this.sName = String.Empty;
      this.parent = null;
    }
    #endregion
  }
}

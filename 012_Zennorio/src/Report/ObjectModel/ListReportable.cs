/*
 * Makes a reportable that is itself an ordered list of reportables, which lets reports nest. It
 * keeps ID-based equality like ReportableBase and serializes through ReportableBase.SerializeBase
 * plus an "Items" array holding each child's own serialization. Children are rebuilt through
 * ReportableBase.DeserializeFrom, so lists of lists recurse. Children are found by position or by
 * ordinal ID search, and ReportableHelper.TryGetChild walks dotted paths through them.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Report.ObjectModel
{
    /// <summary>
    /// Represents a list report item.
    /// </summary>
    public class ListReportable : ListBase<IReportable>, IReportable
    {
        private string id;
        private List<IReportable> list;

        public ListReportable(string id)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            this.id = id;
            this.list = new List<IReportable>();
        }

        /// <summary>
        /// Items are copied into the inner list; later changes to the source sequence do not reach
        /// it.
        /// </summary>
        public ListReportable(string id, IEnumerable<IReportable> items)
            : this(id)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(items, "items");
            list.AddRange(items);
        }

        public string ID
        {
            get { return id; }
        }

        public ReportableType Type
        {
            get
            {
                return ReportableType.List;
            }
        }

        /// <summary>
        /// Two reportables are equal when their IDs match exactly, case included, whatever their
        /// types; a list and a text item both named "a" are equal.
        /// </summary>
        public bool Equals(IReportable other)
        {
            if (other == null)
                return false;
            return string.Equals(ID, other.ID, StringComparison.Ordinal);
        }

        public override bool Equals(object other)
        {
            var reportable = other as IReportable;
            if (reportable == null)
                return false;
            return Equals(reportable);
        }

        /// <summary>
        /// Hashes the same ID that Equals compares, so equal items share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override int Count
        {
            get { return this.list.Count; }
        }

        public override IEnumerator<IReportable> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        protected override IReportable Getter(int iIndex)
        {
            return this.list[iIndex];
        }

        /// <summary>
        /// Null entries are refused here and in Insert.
        /// </summary>
        protected override void Setter(int iIndex, IReportable value)
        {
            Ensure.IsNotNull(value, "value");
            this.list[iIndex] = value;
        }

        public override void Insert(int index, IReportable item)
        {
            Ensure.IsNotNull(item, "item");
            this.list.Insert(index, item);
        }

        public override void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }

        /// <summary>
        /// Throws when no child has the ID, because the -1 from IndexOf is passed straight to the
        /// list indexer.
        /// </summary>
        public IReportable this[string id]
        {
            get { return this.list[IndexOf(id)]; }
        }

        /// <summary>
        /// A linear ordinal scan that returns the first match, so with duplicate IDs the later
        /// children are reachable only by position.
        /// </summary>
        public int IndexOf(string id)
        {
            for (int i = 0; i < this.list.Count; i++)
            {
                if (string.Equals(this.list[i].ID, id, StringComparison.Ordinal))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(string id)
        {
            return IndexOf(id) != -1;
        }

        /// <summary>
        /// Returns false instead of throwing for an out-of-range index or a child of another type;
        /// for example, index 5 on a three-item list gives false and null.
        /// </summary>
        public bool TryGet<TReportable>(int index, out TReportable reportable)
            where TReportable : class, IReportable
        {
            if (0 <= index && index < Count)
            {
                var item = this[index] as TReportable;
                if (item != null)
                {
                    reportable = item;
                    return true;
                }
            }
            reportable = default(TReportable);
            return false;
        }

        public bool TryGet<TReportable>(string id, out TReportable reportable)
            where TReportable : class, IReportable
        {
            // A missing ID yields -1, which the range check turns into false.
            return TryGet(IndexOf(id), out reportable);
        }

        public SettingObject Serialize()
        {
            SettingObject settingObject = ReportableBase.SerializeBase(this);

            SettingArrayOfObjects items = settingObject.AddArrayOfObjects("Items");
            for (int i = 0; i < this.Count; i++)
            {
                // Each child writes its own keys, so the items can be of mixed types.
                items.Add(this[i].Serialize());
            }
            return settingObject;
        }

        public static ListReportable DeserializeFrom(string id, SettingObject setting)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            Ensure.IsNotNull(setting, "setting");

            SettingArrayOfObjects items = setting.GetArrayOfObjects("Items");
            var list = new ListReportable(id);
            for (int i = 0; i < items.Count; i++)
            {
                // Each item's own Type key picks its concrete class, and children are appended in
                // stored order.
                list.Add(ReportableBase.DeserializeFrom(items[i]));
            }

            return list;
        }
    }
}

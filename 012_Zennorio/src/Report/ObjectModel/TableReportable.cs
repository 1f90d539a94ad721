/*
 * Models a table report item as a list of rows, each holding one IReportable cell per column.
 * Column objects store no cells; they read and write by indexing into the rows. New rows are
 * filled with TextReportable.Empty, and column insert and remove also insert or remove that slot
 * in every existing row, keeping each row's cell count equal to the column count. Serialize writes
 * the rows as arrays of serialized cells; DeserializeFrom widens the column set to fit each stored
 * row and fills the cells back in.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Report.ObjectModel
{
    /// <summary>
    /// Represents a generic table report item. Each cell is an <see cref="IReportable"/> object.
    /// </summary>
    public class TableReportable : ReportableBase
    {
        /// <summary>
        /// Base class for <see cref="Row"/> implementations.
        /// </summary>
        public class RowBase : ReadOnlyListBase<IReportable>
        {
            /// <summary>
            /// The table whose column count sized the cells and whose row list gives Row its Index.
            /// </summary>
            protected TableReportable owner;
            /// <summary>
            /// Internal so ColumnCollection can insert and remove the per-column slot in each row;
            /// outside code reads cells through the indexers.
            /// </summary>
            internal List<IReportable> cells;

            public RowBase(TableReportable owner)
            {
                Ensure.IsNotNull(owner, "owner");
                this.owner = owner;
                // Every cell starts as the shared TextReportable.Empty instance; for example, a
                // new row in a 3-column table holds three references to that one object.
                this.cells = new List<IReportable>(owner.columns.Count);
                for (int i = 0; i < owner.columns.Count; i++)
                {
                    this.cells.Add(TextReportable.Empty);
                }
            }

            public override IReportable this[int iColumn]
            {
                get { return cells[iColumn]; }
            }

            public override int Count
            {
                get { return cells.Count; }
            }

            public override IEnumerator<IReportable> GetEnumerator()
            {
                return this.cells.GetEnumerator();
            }

            /// <summary>
            /// Looks a cell up by its reportable ID, not by column; throws when no cell has that
            /// ID, because IndexOf returns -1.
            /// </summary>
            public IReportable this[string id]
            {
                get { return cells[IndexOf(id)]; }
            }
            
            /// <summary>
            /// An ordinal linear scan; since empty cells all carry the ID "Empty", searching for
            /// that ID finds the first unset cell.
            /// </summary>
            public int IndexOf(string id)
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    if (string.Equals(cells[i].ID, id, StringComparison.Ordinal))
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
        }

        /// <summary>
        /// Represents one row in the <see cref="TableReportable"/> (with all of its columns).
        /// </summary>
        public class Row : RowBase
        {
            public Row(TableReportable owner)
                : base(owner)
            { }

            /// <summary>
            /// Hides the read-only base indexer so a cell can be replaced; null is accepted here,
            /// and Serialize writes it as an empty object.
            /// </summary>
            public new IReportable this[int iColumn]
            {
                get { return cells[iColumn]; }
                set { cells[iColumn] = value; }
            }

            /// <summary>
            /// Recomputed on every read by searching the owner's row list, so it shifts when rows
            /// before it are inserted or removed.
            /// </summary>
            public int Index
            {
                get { return owner.rows.IndexOf(this); }
            }
        }

        /// <summary>
        /// Base class for <see cref="Column"/> implementations.
        /// </summary>
        public abstract class ColumnBase : ReadOnlyListBase<IReportable>
        {
            protected TableReportable owner;

            public ColumnBase(TableReportable owner)
            {
                Ensure.IsNotNull(owner, "owner");
                this.owner = owner;
            }

            /// <summary>
            /// Supplied by Column; every cell read resolves it again, so a column's cells follow
            /// its current position.
            /// </summary>
            public abstract int Index { get; }

            /// <summary>
            /// Reads row iRow's cell at this column's current index from the owner's rows.
            /// </summary>
            public override IReportable this[int iRow]
            {
                get { return owner.rows[iRow][Index]; }
            }

            public override int Count
            {
                get { return owner.rows.Count; }
            }

            public override IEnumerator<IReportable> GetEnumerator()
            {
                for (int i = 0; i < Count; i++)
                {
                    yield return this[i];
                }
            }

            /// <summary>
            /// Searches this column's cells by ID; a missing ID gives -1, which the row list
            /// indexer rejects with an exception.
            /// </summary>
            public IReportable this[string id]
            {
                get { return this[IndexOf(id)]; }
            }

            public int IndexOf(string id)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (string.Equals(this[i].ID, id, StringComparison.Ordinal))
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
        }

        /// <summary>
        /// Represents one column in the <see cref="TableReportable"/> (with all of its rows).
        /// </summary>
        public class Column : ColumnBase
        {
            public Column(TableReportable owner)
                : base(owner)
            { }

            /// <summary>
            /// Writes go into the owning rows at this column's current index, so setting column[2]
            /// changes the third row's cell.
            /// </summary>
            public new IReportable this[int iRow]
            {
                get { return owner.rows[iRow][Index]; }
                set { owner.rows[iRow][Index] = value; }
            }

            public override int Index
            {
                get { return owner.columns.IndexOf(this); }
            }
        }

        /// <summary>
        /// Represents a dynamic collection (<see langword="List{T}"/>) of <see cref="Row"/>s.
        /// </summary>
        public class RowCollection : List<Row>
        {
            private TableReportable owner;

            public RowCollection(TableReportable owner)
            {
                Ensure.IsNotNull(owner, "owner");
                this.owner = owner;
            }
            
            /// <summary>
            /// Adds a new <see cref="Row"/> to the collection and returns it.
            /// </summary>
            /// <returns>The newly inserted <see cref="Row"/> object.</returns>
            public Row Add()
            {
                // The new row is sized to the columns present now; columns inserted later through
                // ColumnCollection.Insert reach it as well.
                var row = new Row(owner);
                base.Add(row);
                return row;
            }
            
            /// <summary>
            /// Adds a given number of <see cref="Row"/>s to the collection.
            /// </summary>
            /// <param name="iCount">The number of rows to be added.</param>
            public void Add(int iCount)
            {
                // Counts down from iCount; zero or a negative count adds nothing.
                for (; iCount > 0; iCount--)
                {
                    Add();
                }
            }
        }

        /// <summary>
        /// Represents a dynamic collection (<see langword="IList{T}"/>) of <see cref="Column"/>s.
        /// </summary>
        public class ColumnCollection : ListBase<Column>
        {
            private TableReportable owner;
            private List<Column> columns;

            public ColumnCollection(TableReportable owner)
            {
                Ensure.IsNotNull(owner, "owner");
                this.owner = owner;
                this.columns = new List<Column>();
            }

            protected override Column Getter(int iIndex)
            {
                return this.columns[iIndex];
            }

            /// <summary>
            /// Replacing a column object leaves every row's cells untouched, so the new column sees
            /// the old column's cells.
            /// </summary>
            protected override void Setter(int iIndex, Column value)
            {
                Ensure.IsNotNull(value, "value");
                this.columns[iIndex] = value;
            }

            /// <summary>
            /// Puts the column at index and opens a TextReportable.Empty slot at the same index in
            /// each row, shifting later cells right by one; for example, inserting at 1 into
            /// columns [A,B] turns a row [a,b] into [a,Empty,b].
            /// </summary>
            public override void Insert(int index, Column item)
            {
                Ensure.IsNotNull(item, "item");
                this.columns.Insert(index, item);
                for (int i = 0; i < this.owner.rows.Count; i++)
                {
                    owner.rows[i].cells.Insert(index, TextReportable.Empty);
                }
            }

            /// <summary>
            /// Drops the column and the cell at that index in every row, so those cells are
            /// discarded along with it.
            /// </summary>
            public override void RemoveAt(int index)
            {
                this.columns.RemoveAt(index);
                for (int i = 0; i < this.owner.rows.Count; i++)
                {
                    owner.rows[i].cells.RemoveAt(index);
                }
            }

            public override int Count
            {
                get { return this.columns.Count; }
            }

            public override IEnumerator<Column> GetEnumerator()
            {
                return columns.GetEnumerator();
            }

            /// <summary>
            /// Adds a new <see cref="Column"/> to the collection and returns it.
            /// </summary>
            /// <returns>The newly inserted <see cref="Column"/> object.</returns>
            public Column Add()
            {
                var column = new Column(owner);
                this.Add(column);
                return column;
            }
            
            /// <summary>
            /// Adds a given number of <see cref="Column"/>s to the collection.
            /// </summary>
            /// <param name="iCount">The number of columns to be added.</param>
            public void Add(int iCount)
            {
                for (; iCount > 0; iCount--)
                {
                    Add();
                }
            }
        }

        /// <summary>
        /// Both collections hold a reference back to this table, which the row, column and
        /// collection types use to reach each other.
        /// </summary>
        private RowCollection rows;
        private ColumnCollection columns;

        public TableReportable(string id)
            : base(id)
        {
            this.rows = new RowCollection(this);
            this.columns = new ColumnCollection(this);
        }

        public sealed override ReportableType Type
        {
            get 
            { 
                return ReportableType.Table;
            }
        }

        /// <summary>
        /// Gets the <see cref="RowCollection"/> of the <see cref="TableReportable"/>.
        /// </summary>
        public RowCollection Rows
        {
            get { return this.rows; }
        }

        /// <summary>
        /// Gets the <see cref="ColumnCollection"/> of the <see cref="TableReportable"/>.
        /// </summary>
        public ColumnCollection Columns
        {
            get { return this.columns; }
        }

        /// <summary>
        /// Writes "Rows" as an array of arrays: one array per row, with one object per column
        /// holding that cell's own serialization; for example, a 2×3 table writes two arrays of
        /// three objects. A null cell becomes an empty object.
        /// </summary>
        public override SettingObject Serialize()
        {
            SettingObject settingObject = base.Serialize();

            SettingArrayOfArrays rows = settingObject.AddArrayOfArrays("Rows");
            for (int i = 0; i < this.Rows.Count; i++)
            {
                SettingArrayOfObjects items = rows.AddArrayOfObjects();
                for (int j = 0; j < this.Columns.Count; j++)
                {
                    IReportable cell = this.Rows[i][j];
                    SettingObject setting;
                    if (cell != null)
                    {
                        setting = cell.Serialize();
                    }
                    else
                    {
                        setting = new SettingObject();
                    }
                    items.Add(setting);
                }
            }

            return settingObject;
        }
        /// <summary>
        /// Rows come back in stored order; before each row is added, columns are added until the
        /// table is at least as wide as that row, so rows of length 2 then 3 give three columns.
        /// </summary>
        public static TableReportable DeserializeFrom(string id, SettingObject setting)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            Ensure.IsNotNull(setting, "setting");

            var tableReportable = new TableReportable(id);
            SettingArrayOfArrays rows = setting.GetArrayOfArrays("Rows");
            for (int i = 0; i < rows.Count; i++)
            {
                SettingArrayOfObjects row = rows.GetArrayOfObjects(i);
                while (tableReportable.Columns.Count < row.Count)
                {
                    tableReportable.Columns.Add();
                }

                // The row is created after the widening, so it already holds one Empty cell per
                // column.
                Row tableRow = tableReportable.Rows.Add();
                for (int j = 0; j < row.Count; j++)
                {
                    SettingObject cell = row[j];
                    // Cells stored as objects with no entries keep TextReportable.Empty, while a
                    // stored Empty cell comes back as a separate TextReportable with ID "Empty"
                    // and empty text.
                    if(cell.Count!=0)
                    {
                        tableRow[j] = ReportableBase.DeserializeFrom(cell);
                    }
                }
            }

            return tableReportable;
        }

    }
}

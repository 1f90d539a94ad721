/*
 * Shows taxonomy search results in an owner-drawn details-view list. The list has a Latin column
 * and an optional translation column, and each row keeps its TaxonomyNode in Tag. Set_CallFromUI
 * rebuilds the rows from search results, and SetSingleItem_CallFromUI and the
 * SelectedTaxonomyNode_CallFromUI setter fall back to it to show a node that is not listed yet.
 * Selection is read and moved through SelectedIndex_CallFromUI, which the arrow-key handling also
 * uses. When painting, each cell bolds the part that matches SearchText_CallFromUI, ignoring
 * whitespace and hyphens, by drawing the text as up to three measured segments side by side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zennorio.Taxonomy2.WinForms
{
    internal class TaxonomyNodeTable : ListView
    {
        private Font _boldFont;
        private SolidBrush _textBrush;
        private SolidBrush _backgroundBrush;
        private string _searchText;

        public TaxonomyNodeTable()
        {
            // OwnerDraw routes cell painting through OnDrawSubItem so matches can be bolded, and
            // double buffering limits flicker from that custom painting.
            this.OwnerDraw = true;
            this.DoubleBuffered = true;
            this.FullRowSelect = true;
            this.MultiSelect = false;
            this.View = System.Windows.Forms.View.Details;
            this.Columns.Add("Latin");
            this.Columns.Add("Translation");
        }

        /// <summary>
        /// Columns are stretched when the control becomes visible, because before that its client
        /// width may not be final.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Disposing || this.IsDisposed)
                return;

            if (this.Visible)
                AutoSizeColumnsToFillTable();
        }

        /// <summary>
        /// Replaces every row with one row per search result, in the given order. A null or empty
        /// sequence leaves the table empty. BeginUpdate and EndUpdate hold off repainting while
        /// rows are cleared and added, and the finally block ends the update even if building an
        /// item throws.
        /// </summary>
        public void Set_CallFromUI(IEnumerable<TaxonomyDatabase.SearchResult> searchResults, System.Globalization.CultureInfo currentLanguage)
        {
            this.BeginUpdate();

            try
            {
                this.Items.Clear();

                if (searchResults != null && searchResults.Any())
                {
                    var items = searchResults
                        .Select((sr, idx) => this.ToItem(idx, in sr, currentLanguage))
                        .ToArray();
                    this.Items.AddRange(items);
                }

                // Column widths are recomputed after each reload.
                AutoSizeColumnsToFillTable();
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Shows just the given node. The database is searched for its first Latin name, ignoring
        /// case, and the result whose node Id matches is kept. If the search finds no result with
        /// that Id, the table ends up empty. A null node clears the table without touching the
        /// database.
        /// </summary>
        public void SetSingleItem_CallFromUI(TaxonomyNode node, System.Globalization.CultureInfo currentLanguage)
        {
            if (node == null)
            {
                this.Items.Clear();
                return;
            }

            var db = LatestTaxonomy.GetOrWaitForDB();
            var results = db.FindNodesMatching(node.FirstLatin, currentLanguage, System.Globalization.CompareOptions.IgnoreCase)
                .Where(sr => sr.Node.Id == node.Id)
                .Take(1)
                .ToArray();

            this.Set_CallFromUI(results, currentLanguage);
        }

        /// <summary>
        /// Builds one row from a search result. The first cell shows the display string for a null
        /// culture, and the second cell, added only while the translation column is shown, uses the
        /// current language. Tag holds the node, and RowIndexOf and SelectedTaxonomyNode_CallFromUI
        /// read it back from there.
        /// </summary>
        private ListViewItem ToItem(int index, in TaxonomyDatabase.SearchResult searchResult, System.Globalization.CultureInfo currentLanguage)
        {
            var latinString = searchResult.GetDisplayString(null, true, true);
            string[] strings;

            if (this.ShowTranslationsColumn_CallFromUI)
            {
                var translationString = searchResult.GetDisplayString(currentLanguage, true, true);
                strings = new[] { latinString, translationString };
            }
            else
                strings = new[] { latinString };

            return new ListViewItem(strings) { Tag = searchResult.Node };
        }

        /// <summary>
        /// Splits the client width evenly and gives the remainder of the integer division to the
        /// last column so the columns fill the width exactly. For example, with a width of 301 and
        /// two columns, the first column gets 150 and the last gets 151.
        /// </summary>
        public void AutoSizeColumnsToFillTable()
        {
            var clientWidth = this.ClientSize.Width;
            var columnWidth = clientWidth / this.Columns.Count;

            var lastColumnWidth = clientWidth - columnWidth * (this.Columns.Count - 1);

            for (int i = 0; i < this.Columns.Count; i++)
            {
                var isLastColumn = i == this.Columns.Count - 1;
                this.Columns[i].Width = isLastColumn ? lastColumnWidth : columnWidth;
            }
        }

        /// <summary>
        /// Reads the node behind the first selected row, or null when nothing is selected. Setting
        /// it selects the row with the same Id and scrolls to it. If no such row exists, the table
        /// is reloaded with just that node and its row is selected. Setting null while a row is
        /// selected clears both the selection and the rows.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TaxonomyNode SelectedTaxonomyNode_CallFromUI
        {
            get
            {
                if (this.SelectedItems.Count == 0)
                    return null;

                return (TaxonomyNode)this.SelectedItems[0].Tag;
            }
            set
            {
                var indexOfSelectedValue = this.SelectedIndex_CallFromUI;
                var rowIndexOfValue = this.RowIndexOf(value);

                // These two early returns skip any work when the requested node is already the
                // selected one, or when null is set while nothing is selected.
                if (indexOfSelectedValue == rowIndexOfValue && rowIndexOfValue != -1) // Same value !!
                    return;
                if (indexOfSelectedValue == rowIndexOfValue && indexOfSelectedValue == -1 && value == null) // Same value !!
                    return;

                this.BeginUpdate();

                try
                {
                    this.SelectedIndices.Clear();

                    if (rowIndexOfValue != -1)
                    {
                        this.SelectedIndices.Add(rowIndexOfValue);
                        this.EnsureVisible(rowIndexOfValue);

                        // Returning here still runs the finally block, so EndUpdate pairs with the
                        // BeginUpdate above.
                        return;
                    }

                    // The node was not among the current rows, so the table is rebuilt around it.
                    // The nested BeginUpdate inside Set_CallFromUI is ended before this block ends
                    // its own.
                    this.SetSingleItem_CallFromUI(value, Taxonomy2FindNodeForm.CurrentGuiLanguage);

                    if (this.Items.Count > 0)
                        SelectedIndices.Add(0);
                }
                finally
                {
                    this.EndUpdate();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFirstItemSelected
        {
            get
            {
                return this.SelectedIndices.Count > 0 &&
                    this.SelectedIndices[0] == 0;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Translation3.TranslationDictionary CurrentTranslations_CallFromUI
        {
            // Sets the column headers from the translation dictionary, with colons removed and the
            // result trimmed, so a label like "Latin: " becomes "Latin". The second header changes
            // only if the translation column exists at that time. A column added later keeps the
            // literal "Translation" header until this is set again.
            set
            {
                string CleanUp(string str) => str?.Replace(":", string.Empty)?.Trim();

                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                var latinHeader = value["Taxonomy2NodeView", "Latin_Label", returnCatKeyIfMissing: true];
                this.Columns[0].Text = CleanUp(latinHeader);

                if (this.ShowTranslationsColumn_CallFromUI)
                {
                    var translationsHeader = value["Taxonomy2NodeView", "Translated_Label", returnCatKeyIfMissing: true];
                    this.Columns[1].Text = CleanUp(translationsHeader);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowTranslationsColumn_CallFromUI
        {
            get
            {
                return Columns.Count == 2;
            }
            set
            {
                if (this.ShowTranslationsColumn_CallFromUI == value)
                    return;

                if (value) // Add translation column
                    this.Columns.Add("Translation");
                else // Remove translation column
                    this.Columns.RemoveAt(1);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex_CallFromUI
        {
            get
            {
                if (this.SelectedIndices.Count == 0)
                    return -1;
                return this.SelectedIndices[0];
            }
            set
            {
                this.BeginUpdate();

                try
                {
                    this.SelectedIndices.Clear();

                    if (value != -1)
                    {
                        this.SelectedIndices.Add(value);
                        EnsureVisible(value);
                    }
                }
                finally
                {
                    this.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Moves the selection down one row and stops at the last row. With no selection, it
        /// selects the first row. For example, with 5 rows and row 4 selected, row 4 stays
        /// selected.
        /// </summary>
        public void SelectNextItem()
        {
            if (this.Items.Count == 0)
                return;

            var currentIndex = this.SelectedIndex_CallFromUI;
            var newIndex = currentIndex == -1 ? 0 : Math.Min(currentIndex + 1, this.Items.Count - 1);
            this.SelectedIndex_CallFromUI = newIndex;
        }

        /// <summary>
        /// Moves the selection up one row and stops at row 0. A selection at or past the last index
        /// becomes Count - 2, clamped to 0. For example, with 5 rows and row 4 selected, row 3 is
        /// selected, and with 1 row, row 0 stays selected.
        /// </summary>
        public void SelectPreviousItem()
        {
            if (this.Items.Count == 0)
                return;

            var currentIndex = this.SelectedIndex_CallFromUI;

            int newIndex;
            if (currentIndex == -1)
                newIndex = 0;
            else if (currentIndex >= this.Items.Count - 1)
                newIndex = Math.Max(0, this.Items.Count - 2);
            else
                newIndex = Math.Max(0, currentIndex - 1);

            this.SelectedIndex_CallFromUI = newIndex;
        }

        /// <summary>
        /// Up and Down are handled by the table's own selection methods. Marking them Handled keeps
        /// the base ListView from also moving the selection.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                this.SelectPreviousItem();
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Down)
            {
                this.SelectNextItem();
                e.Handled = true;
                return;
            }
            
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Finds a row by comparing node Ids, not references. It relies on every row's Tag being a
        /// TaxonomyNode as set by ToItem, and it returns -1 for null or when no row matches.
        /// </summary>
        private int RowIndexOf(TaxonomyNode node)
        {
            if (node == null)
                return -1;

            for (int i = 0; i < this.Items.Count; i++)
            {
                var value = (TaxonomyNode)this.Items[i].Tag;
                if (value.Id == node.Id)
                    return i;
            }

            return -1;
        }

        #region Overriden drawing code

        /// <summary>
        /// The bold font is built from Font on first use and reused after that.
        /// </summary>
        private Font BoldFont => _boldFont ?? (_boldFont = new Font(this.Font, FontStyle.Bold));
        private SolidBrush TextBrush
        {
            get
            {
                // A brush is created on first use, because a null brush compares unequal to any
                // color. It is disposed and replaced whenever ForeColor has changed since the last
                // paint.
                if (_textBrush?.Color != this.ForeColor)
                {
                    _textBrush?.Dispose();
                    _textBrush = new SolidBrush(this.ForeColor);
                }
                return _textBrush;
            }
        }
        private SolidBrush BackgroundBrush
        {
            get
            {
                // Works the same way as TextBrush but tracks BackColor.
                if (_backgroundBrush?.Color != this.BackColor)
                {
                    _backgroundBrush?.Dispose();
                    _backgroundBrush = new SolidBrush(this.BackColor);
                }
                return _backgroundBrush;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SearchText_CallFromUI
        {
            get
            {
                return _searchText;
            }
            set
            {
                // Repaints only when the text actually changes, compared ordinally. The repaint
                // redraws the bold match in every visible cell.
                if (StringComparer.Ordinal.Equals(_searchText, value))
                    return;

                _searchText = value; 
                this.Invalidate();
            }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            // Headers are left to the system, since OwnerDraw would otherwise require drawing them
            // here.
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        /// <summary>
        /// Paints one cell: it finds the part to bold, picks colors, and draws the text. Selected
        /// rows use the highlight colors while the control has focus and the plain control colors
        /// when it does not. Unselected rows use the cached ForeColor and BackColor brushes.
        /// </summary>
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            var stringValue = e.Item.SubItems[e.ColumnIndex].Text;
            var searchText = this.SearchText_CallFromUI;
            FindMatch(stringValue, searchText, out int matchStart, out int matchLength);

            e.DrawDefault = false;
            base.OnDrawSubItem(e);

            bool selected = this.SelectedIndices.Contains(e.ItemIndex);
            bool focused = this.Focused;

            var backgroundBrush = selected ?
                (focused ? SystemBrushes.Highlight : SystemBrushes.Control) :
                this.BackgroundBrush;
            var textBrush = selected ?
                (focused ? SystemBrushes.HighlightText : SystemBrushes.ControlText) :
                this.TextBrush;

            DrawText(e.Graphics, e.Bounds, stringValue, matchStart, matchLength, this.Font, this.BoldFont, textBrush, backgroundBrush);
        }

        /// <summary>
        /// Finds the first match of the search text in the cell text, ignoring case, whitespace and
        /// hyphens, and returns it as a start and length in the original cell text. When there is
        /// no match, it returns -1 and 0.
        /// </summary>
        private static void FindMatch(string sourceString, string searchString, out int matchStart, out int matchLength)
        {
            if (string.IsNullOrEmpty(sourceString) || string.IsNullOrEmpty(searchString))
            {
                matchStart = -1;
                matchLength = 0;
                return;
            }

            var formatChars = '-';
            // Both strings are stripped of whitespace and hyphens before searching. For example,
            // "cde" is then found inside "Abc-def" even though a hyphen sits between c and d.
            bool isMatchedChar(char ch) => !char.IsWhiteSpace(ch) && ch != formatChars;
            var sourceSb = new string(sourceString.Where(isMatchedChar).ToArray());
            var searchSb = new string(searchString.Where(isMatchedChar).ToArray());
            // sourceMap[j] is the original index of the j-th kept character. For "Abc-def" this
            // gives 0,1,2,4,5,6, which lets positions in the stripped string be converted back.
            var sourceMap = sourceString.Select((ch, idx) => ((char ch, int idx))(ch, idx)).Where(t => isMatchedChar(t.ch)).Select(t => t.idx).ToArray();

            var sFind = sourceSb.IndexOf(searchSb, StringComparison.InvariantCultureIgnoreCase);

            // A search string made only of whitespace or hyphens strips to empty and counts as no
            // match.
            if (searchSb.Length == 0 || sFind == -1)
            {
                matchStart = -1;
                matchLength = 0;
                return;
            }

            var oEndIndex = sFind + searchSb.Length - 1;

            // Continuing the example, "cde" is found at stripped index 2 and ends at stripped
            // index 4. These map to original indices 2 and 5, giving a start of 2 and a length of
            // 4, so the hyphen inside "c-de" is bolded too.
            matchStart = sourceMap[sFind];
            var oEnd = sourceMap[oEndIndex];
            matchLength = oEnd - matchStart + 1;
        }

        /// <summary>
        /// These are shared by every table and reconfigured on each call to the inner DrawText.
        /// </summary>
        private static readonly StringFormat stringFormat = new StringFormat();
        private static readonly CharacterRange[] charRanges = new CharacterRange[1];
        /// <summary>
        /// Fills the whole cell background first, then draws the text left to right as the part
        /// before the match, the bolded match and the part after it. After each part, the drawing
        /// area is narrowed by that part's measured width. Drawing stops as soon as a part uses up
        /// the remaining width.
        /// </summary>
        private static void DrawText(Graphics graphics, Rectangle bounds, string fullText, int boldStartIndex, int boldLength, Font font, Font boldFont, Brush textBrush, Brush backgroundBrush)
        {
            graphics.FillRectangle(backgroundBrush, bounds);

            if (string.IsNullOrEmpty(fullText))
                return;

            if (boldLength == 0)
            {
                DrawText(graphics, bounds, fullText, font, textBrush, out SizeF textSize);
                return;
            }

            // Remaining rectangle to write text into
            var remainingBounds = (RectangleF)bounds;

            // Do the pre-bold part
            if (boldStartIndex > 0)
            {
                var preboldString = fullText.Substring(0, boldStartIndex);
                DrawText(graphics, remainingBounds, preboldString, font, textBrush, out SizeF textSize);
                if (remainingBounds.Width > textSize.Width)
                    remainingBounds = RemoveFromLeftSide(remainingBounds, textSize.Width);
                else
                    return;
            }

            // Do the bold part
            if (boldLength > 0)
            {
                var boldString = fullText.Substring(boldStartIndex, boldLength);
                DrawText(graphics, remainingBounds, boldString, boldFont, textBrush, out SizeF textSize);
                if (remainingBounds.Width > textSize.Width)
                    remainingBounds = RemoveFromLeftSide(remainingBounds, textSize.Width);
                else
                    return;
            }

            // Do the post-bold part
            if (fullText.Length > boldStartIndex + boldLength)
            {
                var postboldString = fullText.Substring(boldStartIndex + boldLength);
                DrawText(graphics, remainingBounds, postboldString, font, textBrush, out SizeF textSize);
            }
        }

        /// <summary>
        /// Draws one segment centered vertically on a single line with ellipsis trimming, and
        /// reports its measured size. The caller uses that size to place the next segment.
        /// MeasureTrailingSpaces counts a trailing space in a segment toward its width, so the
        /// following segment does not overlap it.
        /// </summary>
        private static void DrawText(Graphics graphics, RectangleF bounds, string text, Font font, Brush textBrush, out SizeF textSize)
        {
            var point = new PointF(bounds.Location.X, bounds.Location.Y);
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            charRanges[0] = new CharacterRange(0, text.Length);
            stringFormat.SetMeasurableCharacterRanges(charRanges);
            // A single character range covering the whole text gives one region, whose bounds are
            // the segment's drawn extent.
            Region[] stringRegion = graphics.MeasureCharacterRanges(text, font, bounds, stringFormat);

            var rectF = stringRegion[0].GetBounds(graphics);
            textSize = new SizeF(rectF.Width, rectF.Height);

            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            graphics.DrawString(text, font, textBrush, bounds, stringFormat);
        }

        /// <summary>
        /// Narrows a rectangle by moving its left edge right by the given width, keeping its right
        /// edge in place.
        /// </summary>
        private static RectangleF RemoveFromLeftSide(RectangleF source, float width)
            => new RectangleF(source.X + width, source.Y, source.Width - width, source.Height);

        #endregion // Overriden drawing code
    }
}

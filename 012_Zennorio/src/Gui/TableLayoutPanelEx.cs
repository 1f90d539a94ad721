/*
 * A table layout panel that changes its own width when its vertical scrollbar appears or
 * disappears, and that can remove a whole row or look up a control by column and row. OnLayout
 * posts the width change with BeginInvoke and guards it with a busy flag. That way the resize it
 * causes cannot schedule another adjustment while one is still pending.
 */
using System;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    internal class TableLayoutPanelEx : TableLayoutPanel
    {
        bool bBusy;
        bool bVScroll;

        public TableLayoutPanelEx()
        {
            DoubleBuffered = true;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // The flag passed here is read as the vertical scrollbar state and compared with the
            // last seen state in bVScroll.
            bool vbar = GetScrollState(1 << 2);
            if (vbar != bVScroll && !bBusy)
            {
                bVScroll = vbar;
                bBusy = true;
                try
                {
                    BeginInvoke(new MethodInvoker(AdjustPanel));
                }
                catch (InvalidOperationException)
                {
                    // BeginInvoke fails when no window handle exists yet, so the state is reset to
                    // let the next layout pass retry.
                    bVScroll = !vbar;
                    bBusy = false;
                }
            }
        }

        private void AdjustPanel()
        {
            if (bVScroll) Width += SystemInformation.VerticalScrollBarWidth;
            else Width -= SystemInformation.VerticalScrollBarWidth;
            bBusy = false;
        }

        /// <summary>
        /// Remove the row and all controls located in the row. Rows after the row
        /// will be moved up one row
        /// </summary>
        /// <param name="iRow">The row to remove</param>
        public void RemoveRow(int iRow)
        {
            RowCount -= 1;
            RowStyles.RemoveAt(iRow);

            // remove all controls at that 'row'
            for (int i = 0; i < Controls.Count; )
            {
                // The index advances only when nothing was removed, since RemoveAt shifts the next
                // control into slot i.
                Control ctrl = Controls[i];
                if (GetRow(ctrl) == iRow)
                    Controls.RemoveAt(i);
                else
                    i++;
            }

            // move up following rows
            foreach (Control ctrl in Controls)
            {
                int row = GetRow(ctrl);
                // For example, removing row 1 moves a control from row 2 up to row 1.
                if (row > iRow)
                    SetRow(ctrl, row - 1);
            }
        }

        public Control this[int iCol, int iRow]
        {
            get
            {
                foreach (Control ctrl in this.Controls)
                {
                    if (GetColumn(ctrl) == iCol && GetRow(ctrl) == iRow)
                        return ctrl;
                }
                return null;
            }
        }
    }
}

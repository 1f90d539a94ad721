/*
 * A tab page with a background fixed to transparent, an image resolved from the parent tab
 * control's image list, a closing protocol, selection tracking and a Ctrl+S hook. Close raises a
 * cancelable Closing event whose arguments let handlers keep the tab open or stop the form from
 * closing. Only when the tab does close does it leave its parent, raise Closed and dispose itself.
 * IsSelected follows the parent's SelectedTabChanged event, and the subscription is moved whenever
 * the parent changes.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Zennorio.Gui
{
    /// <summary>
    /// This class only supports transparent backgrounds, otherwise there will be
    /// drawing problems.
    /// </summary>
    public class TabPage : System.Windows.Forms.TabPage
    {
        /// <summary>
        /// This is the parent whose SelectedTabChanged event this page is subscribed to, kept so it
        /// can be unsubscribed on the next parent change.
        /// </summary>
        private TabControl old_parent = null;
        /// <summary>
        /// This public delegate field is invoked by ProcessCmdKey when Ctrl+S is pressed.
        /// </summary>
        public System.EventHandler SaveKeysPressed = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public TabPage()
        {
            InitializeComponent();
            // This is set after InitializeComponent, and the BackColor override rejects any other
            // color.
            this.BackColor = Color.Transparent;
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                // Any non-transparent color throws NotSupportedException, including colors
                // assigned by the designer or by serialized code.
                if (value != System.Drawing.Color.Transparent)
                    throw new System.NotSupportedException("Only transparent backgrounds are supported!");

                base.BackColor = value;
            }
        }

        public System.Drawing.Image ImageAssigned
        {
            get
            {
                if (Parent == null)
                    return null;

                // This assumes the parent is a tab control; any other parent type throws
                // InvalidCastException here.
                System.Windows.Forms.TabControl tab_control = (System.Windows.Forms.TabControl)Parent;
                if (tab_control.ImageList == null)
                    return null;

                // An in-range ImageIndex wins over ImageKey. For example, index 2 with a
                // three-image list returns the third image even when a key is also set.
                if (ImageIndex >= 0 && ImageIndex < tab_control.ImageList.Images.Count)
                    return tab_control.ImageList.Images[ImageIndex];
                else if (string.IsNullOrEmpty(ImageKey))
                    return null;
                else
                    return tab_control.ImageList.Images[ImageKey];
            }
        }

        #region Events

        public event CancelEventHandler Closing;
        public event System.EventHandler Closed;


        /// <summary>
        /// Handlers receive this object through the Closing event's CancelEventArgs parameter and
        /// must cast it to reach the extra members.
        /// </summary>
        public class TabCancelEventArgs : CancelEventArgs
        {
            public TabCancelEventArgs(bool isFormClosing, bool isLastTabPageOpen)
            {
                IsFormClosing = isFormClosing;
                IsLastTabPageOpen = isLastTabPageOpen;
            }
            public bool IsFormClosing
            {
                get;
            }
            public bool IsLastTabPageOpen
            {
                get;
            }

            /// <summary>
            /// CloseTab is the inverse of Cancel, so setting either one can keep the tab open.
            /// </summary>
            public bool CloseTab { get { return !Cancel; } set { Cancel = !value; } }
            /// <summary>
            /// This defaults to true, so the form may close unless a handler clears it.
            /// </summary>
            public bool CloseForm { get; set; } = true;
        }

        protected void RaiseClosing(CancelEventArgs e)
        {
            Closing?.Invoke(this, e);
        }

        protected void RaiseClosed(System.EventArgs e)
        {
            Closed?.Invoke(this, e);
        }

        public void Close(bool isFormClosing, out bool allowFormClose)
        {
            System.Windows.Forms.TabControl parent = (System.Windows.Forms.TabControl)Parent;
            // This is true only when the parent holds exactly one page, which is this one.
            bool isLastTabPageOpen = parent != null && parent.TabPages.Count == 1;

            TabCancelEventArgs e = new TabCancelEventArgs(isFormClosing, isLastTabPageOpen);
            RaiseClosing(e);
            // Removal, Closed and Dispose run only when no handler cancelled. Removing the page
            // from its parent also runs OnParentChanged, which drops the SelectedTabChanged
            // subscription.
            if (e.CloseTab)
            {
                // remove this from the tabcontrol
                parent?.TabPages?.Remove(this);
                RaiseClosed(System.EventArgs.Empty);
                Dispose();
            }
            // This is reported whether or not the tab itself closed.
            allowFormClose = e.CloseForm;
        }
        #endregion

        #region IsSelected
        public bool IsSelected { get; private set; }

        public event System.EventHandler SelectionChanged;

        protected virtual void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void UpdateIsSelected()
        {
            bool old_val = IsSelected;
            System.Windows.Forms.TabControl parent = Parent as System.Windows.Forms.TabControl;
            // ReferenceEquals with a null parent yields false, so a page without a parent is never
            // selected.
            bool new_val = ReferenceEquals(this, parent?.SelectedTab);
            IsSelected = new_val;
            // SelectionChanged fires only on an actual change of state.
            if (old_val != new_val)
                OnSelectionChanged();
        }

        private void ParentSelectedTabChanged(object sender, System.EventArgs e)
        {
            UpdateIsSelected();
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            TabControl new_parent = (TabControl)Parent;
            // The old parent is unsubscribed before the new one is subscribed, so exactly one
            // handler stays attached.
            if (!ReferenceEquals(old_parent, new_parent))
            {
                if (old_parent != null)
                    old_parent.SelectedTabChanged -= ParentSelectedTabChanged;
                if (new_parent != null)
                    new_parent.SelectedTabChanged += ParentSelectedTabChanged;
                UpdateIsSelected();
            }
            base.OnParentChanged(e);
            old_parent = new_parent;
        }
        #endregion

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            // Ctrl+S is consumed by returning true even when no handler is attached, so it never
            // reaches base processing.
            if (keyData == (Keys.S | Keys.Control))
            {
                SaveKeysPressed?.Invoke(this, System.EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Events

        public event System.Action<TabPage> AddedToTabControl;

        /// <summary>
        /// This event fires only when a caller invokes this method; the page never raises it on its
        /// own.
        /// </summary>
        public void RaiseAddedToTabControl()
        {
            AddedToTabControl?.Invoke(this);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion
    }
}

/*
 * Design-time support for tab controls. It adds Add Tab, Insert Tab and Remove Tab verbs to the
 * designer, and each verb handler edits the TabPages collection through the designer host. Each
 * edit is wrapped in RaiseComponentChanging and RaiseComponentChanged so the designer records it,
 * and the handler then updates which verbs are enabled. The host and selection services are looked
 * up on first use and cached. GetHitTest and WndProc decide how mouse input reaches the control
 * while it is being designed, so a tab can be clicked to switch pages when the control is the
 * primary selection.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace Zennorio.Gui
{
    /// <summary>
    /// Designer for tab controls providing verbs to add, insert and remove tabs.
    /// </summary>
    internal class TabControlDesigner : ParentControlDesigner
    {
        #region Fields (3)

        // Reference to the Host
        private IDesignerHost designerHost = null;
        private ISelectionService selectionService = null;
        // Customize the Menu
        private DesignerVerbCollection verbs = new DesignerVerbCollection();

        #endregion Fields

        #region Constructors (1)

        public TabControlDesigner()
            : base()
        {
            // The verbs are addressed by position elsewhere: index 0 is Add, 1 is Insert and 2 is
            // Remove. This order must stay in step with the Verbs getter and SetVerbs.
            verbs.AddRange(new DesignerVerb[] {new DesignerVerb("Add Tab",new EventHandler(OnAddPage)),
                                                  new DesignerVerb("Insert Tab",new EventHandler(OnInsertPage)),
                                                  new DesignerVerb("Remove Tab",new EventHandler(OnRemovePage))});
        }

        #endregion Constructors

        #region Properties (3)

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // This is recomputed on every read. Insert and Remove need at least one existing
                // tab, and Add is never disabled.
                if (((TabControl)Control).TabCount > 0)
                {
                    verbs[1].Enabled = true;
                    verbs[2].Enabled = true;
                }
                else
                {
                    verbs[1].Enabled = false;
                    verbs[2].Enabled = false;
                }
                return verbs;
            }
        }

        public IDesignerHost DesignerHost
        {
            get
            {
                if (designerHost == null)
                {
                    // The service is cached after the first lookup; a null result is looked up
                    // again on the next read.
                    designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
                }
                return designerHost;
            }
        }

        public ISelectionService SelectionService
        {
            get
            {
                if (selectionService == null)
                {
                    selectionService = (ISelectionService)GetService(typeof(ISelectionService));
                }
                return selectionService;
            }
        }

        #endregion Properties

        #region Methods (7)

        // Private Methods (4) 

        private void OnAddPage(object sender, EventArgs e)
		{
            TabControl tabControl = (TabControl)Control;
            System.Windows.Forms.Control.ControlCollection ctrls = tabControl.Controls;

            // The changing/changed pair around the TabPages edit lets the designer's change
            // tracking, such as undo and code serialization, see the new page.
            RaiseComponentChanging(TypeDescriptor.GetProperties(tabControl)["TabPages"]);
			// CreateComponent registers the page with the host, which names it, and that name
			// becomes the initial tab caption.
			TabPage tabPage = (TabPage)DesignerHost.CreateComponent(typeof(TabPage));
			tabPage.Text = tabPage.Name;
			tabControl.TabPages.Add(tabPage);
            RaiseComponentChanged(TypeDescriptor.GetProperties(tabControl)["TabPages"], ctrls, tabControl.TabPages);

            tabControl.SelectedTab = tabPage;

			SetVerbs();
		}

		private void OnInsertPage(object sender, EventArgs e)
		{
			TabControl tabControl = (TabControl)Control;
			System.Windows.Forms.Control.ControlCollection ctrls = tabControl.Controls;
			int oldSelectedIndex = tabControl.SelectedIndex;

			RaiseComponentChanging(TypeDescriptor.GetProperties(tabControl)["TabPages"]);
			TabPage tabPage = (TabPage)DesignerHost.CreateComponent(typeof(TabPage));
			tabPage.Text = tabPage.Name; 
			// For example, with four tabs and index 1 selected, the loop stores tabs 1 to 3 in
			// tabArray, removing at index 1 each time. The new page is then appended at index 1
			// and the stored tabs are appended after it, so the new page lands just before the
			// previously selected tab.
			TabPage[] tabArray = new TabPage[tabControl.TabCount];

			// Remove any tabs after the currently selected tab and add them back after the insert
			for (int i = oldSelectedIndex; i < tabArray.Length; i++)
			{
				tabArray[i] = (TabPage)tabControl.TabPages[oldSelectedIndex];
				tabControl.TabPages.Remove(tabControl.TabPages[oldSelectedIndex]);
			}
			tabControl.TabPages.Add(tabPage);

			for (int i = oldSelectedIndex; i < tabArray.Length; i++)
			{
				tabControl.TabPages.Add(tabArray[i]);
			}

            RaiseComponentChanged(TypeDescriptor.GetProperties(tabControl)["TabPages"], ctrls, tabControl.TabPages);

			tabControl.SelectedTab = tabPage;

			SetVerbs();
		}

        private void OnRemovePage(object sender, EventArgs e)
        {
            TabControl tabControl = (TabControl)Control;
            System.Windows.Forms.Control.ControlCollection ctrls = tabControl.Controls;
            // With no selected tab there is nothing to remove.
            if (tabControl.SelectedIndex < 0)
                return;

            RaiseComponentChanging(TypeDescriptor.GetProperties(tabControl)["TabPages"]);
            DesignerHost.DestroyComponent(tabControl.TabPages[tabControl.SelectedIndex]);
            RaiseComponentChanged(TypeDescriptor.GetProperties(tabControl)["TabPages"], ctrls, tabControl.TabPages);

            // The destroyed page can no longer stay selected, so the tab control itself becomes
            // the selection.
            SelectionService.SetSelectedComponents(new IComponent[] { tabControl }, SelectionTypes.Auto);

            SetVerbs();
        }

        private void SetVerbs()
        {
            // Unlike the Verbs getter, a single remaining page disables Insert while keeping
            // Remove enabled. Reading Verbs here runs the getter's rules first, and these
            // assignments then overwrite them.
            switch (((TabControl)Control).TabPages.Count)
            {
                case 0:
                    Verbs[1].Enabled = false;
                    Verbs[2].Enabled = false;
                    break;
                case 1:
                    Verbs[1].Enabled = false;
                    Verbs[2].Enabled = true;
                    break;
                default:
                    Verbs[1].Enabled = true;
                    Verbs[2].Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// The rewrite happens after base.WndProc, so it only changes what that handler returned.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Need to do this for double-click, or it's selected twice
            if (m.Msg == 0x84 && m.Result.ToInt32() == -1)
                m.Result = (IntPtr)1;
        }

        /// <summary>
        /// Returning true passes the mouse event at this point to the control instead of the
        /// designer. That happens only when the control is the primary selection and the point lies
        /// on a tab, so clicking a tab switches pages at design time.
        /// </summary>
        protected override bool GetHitTest(Point point)
        {
            // Check selection
            if (SelectionService.PrimarySelection == Control)
            {
                // Check for tabbar hits
                Win32.TCHITTESTINFO hti = new Win32.TCHITTESTINFO();
                hti.pt = Control.PointToClient(point);
                hti.flags = 0;

                Message m = new Message();
                m.HWnd = Control.Handle;
                m.Msg = Win32.TCM_HITTEST;

                // The hit-test structure is copied to unmanaged memory because the message carries
                // it by pointer in LParam, and the block is freed right after the message is
                // handled.
                IntPtr lpHti = Marshal.AllocHGlobal(Marshal.SizeOf(hti));
                Marshal.StructureToPtr(hti, lpHti, false);
                m.LParam = lpHti;

                base.WndProc(ref m);

                Marshal.FreeHGlobal(lpHti);
                return (m.Result.ToInt32() != -1 && hti.flags != Win32.TCHITTESTFLAGS.TCHT_NOWHERE);
            }
            return false;
        }

        /// <summary>
        /// This is left empty and does not call base, so no designer adornments are painted over
        /// the tabs.
        /// </summary>
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
        }

        #endregion Methods

        // Gets the Rules
        public override SelectionRules SelectionRules
        {
            get
            {
                // A control docked to Fill cannot be moved or resized, so only the visible frame
                // is offered.
                if (Control.Dock == DockStyle.Fill)
                {
                    return SelectionRules.Visible;
                }
                else
                {
                    return base.SelectionRules;
                }
            }
        }
	}
}

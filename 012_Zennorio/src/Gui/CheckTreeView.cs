/*
 * Shows a tree view with check boxes where a subscriber can remove the check box of any node. Each
 * time a node is drawn, HideNodeCheckBox is raised with Cancel set to true. If a handler clears
 * Cancel, a native TVITEM with an empty state-image mask is sent to the control, which removes
 * that node's check box image. Default drawing then follows.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Zennorio.Gui
{
	internal class CheckTreeView : TreeView
	{
		/// <summary>
		/// Cancel starts true, meaning the check box is kept unless a handler clears it.
		/// </summary>
		public class HideNodeEventArgs : CancelEventArgs
		{
			public HideNodeEventArgs()
				: base(true) { }

			public TreeNode Node
			{
				get;
				set;
			}
		}

		/// <summary>
		/// One instance is reused for every node, so Cancel and Node are reset before each raise.
		/// </summary>
		private HideNodeEventArgs hideNodeArgs = new HideNodeEventArgs();

		public CheckTreeView()
			: base()
		{
			this.CheckBoxes = true;
			this.DrawMode = TreeViewDrawMode.OwnerDrawText;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.Nodes.Clear();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a TVITEM that sets the state-image bits to zero, copies it to unmanaged memory
		/// for the message, and frees that memory in the finally block.
		/// </summary>
		private void HideCheckBox(TreeNode node)
		{
			var tvi = new Win32.TVITEM();
			tvi.hItem = node.Handle;
			tvi.mask = Win32.Constants.TVIF_STATE; //0x000008;
			tvi.stateMask = Win32.Constants.TVIS_STATEIMAGEMASK;
			tvi.state = 0;
			IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(tvi));
			try
			{
				Marshal.StructureToPtr(tvi, lParam, false);
				Win32.SendMessage(this.Handle, 0x110D, IntPtr.Zero, //TVM_SETITEMA
					lParam);
			}
			finally
			{
				Marshal.FreeHGlobal(lParam);
			}
		}

		/// <summary>
		/// Returns true only when a handler is attached and has cleared Cancel.
		/// </summary>
		private bool OnHideNodeCheckBox(TreeNode node)
		{
			if (HideNodeCheckBox != null)
			{
				hideNodeArgs.Cancel = true;
				hideNodeArgs.Node = node;
				HideNodeCheckBox(this, hideNodeArgs);
				return !hideNodeArgs.Cancel;
			}
			return false;
		}

		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			if (OnHideNodeCheckBox(e.Node))
				HideCheckBox(e.Node);
			e.DrawDefault = true;
			base.OnDrawNode(e);
		}

		public event EventHandler<HideNodeEventArgs> HideNodeCheckBox;
	}
}

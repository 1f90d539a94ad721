/*
 * Shows a combo box whose list is a separate tool-window form holding a checked list box, while
 * the text area shows the labels of the checked items joined by ValueSeparator. The Items wrapper
 * writes straight into that list, and after each change it asks the list to compare a '0'/'1'
 * check pattern with the last pattern it reported. ItemsStringStateChanged is raised only when
 * that pattern changes. Activating the form takes a snapshot of the check states. Enter or
 * clicking away keeps the changes and rewrites Text, and Escape puts the snapshot back.
 * OnFinishedLoadingState sets the baseline pattern, so filling the list during loading raises no
 * event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Zennorio.Log;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
	internal class CheckComboBox : ComboBox
	{
		/// <summary>
		/// A plain name/value pair for use as a list item; ToString gives, for example, "name: 'A',
		/// value: 3", which is what the list shows unless DisplayMember is set.
		/// </summary>
		public class CCBoxItem
		{
			private int val;
			private string name;

			public int Value
			{
				get { return val; }
				set { val = value; }
			}
			public string Name
			{
				get { return name; }
				set { name = value; }
			}

			public CCBoxItem()
			{

			}
			public CCBoxItem(string name, int val)
			{
				this.name = name;
				this.val = val;
			}
			public override string ToString()
			{
				return String.Format("name: '{0}', value: {1}", name, val);
			}
		}

		/// <summary>
		/// Forwards count, indexing and enumeration to the checked list's own Items; only Clear and
		/// Add start a state-change check afterwards.
		/// </summary>
		public class CustomCheckedListComboBoxItems : System.Collections.IEnumerable
		{
			private readonly CheckComboBox.Dropdown.CustomCheckedListBox parent;

			internal CustomCheckedListComboBoxItems(CheckComboBox.Dropdown.CustomCheckedListBox parentCheckedListBox)
			{
				this.parent = parentCheckedListBox ?? throw new ArgumentNullException(nameof(parentCheckedListBox));
			}

			public int Count
			{
				get
				{
					return this.parent.Items.Count;
				}
			}

			public void Clear()
			{
				this.parent.Items.Clear();
				this.OnItemsChanged();
			}

			public void Add(object item, bool isChecked)
			{
				this.parent.Items.Add(item, isChecked);
				this.OnItemsChanged();
			}

			public object this[int index]
			{
				get
				{
					return this.parent.Items[index];
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.parent.Items.GetEnumerator();
			}

			internal void OnItemsChanged()
			{
				// The comparison is passed through WinFormsUtils with the list as the target
				// control, so it runs wherever that helper schedules it rather than directly on
				// the calling thread.
				this.TryBeginInvokeIfRequired(() => { this.parent.RaiseStringStateChanged_IfChanged_FromUI(); });
			}

			private void TryBeginInvokeIfRequired(Action action)
			{
				WinFormsUtils.TryBeginInvokeIfRequired(this.parent, action);
			}
		}
		private System.ComponentModel.IContainer components;

		private Dropdown dropdown;

		private string valueSeparator;

		#region "Overriden and inherited methods"
		/// <summary>
		/// A left click while the form is hidden opens the custom list instead of the native one;
		/// any other click gets native handling, and DroppedDown is then forced off so the native
		/// list stays shut.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && !dropdown.Visible)
				DoDropDown();
			else
			{
				base.OnMouseDown(e);
				DroppedDown = false;
			}
		}
		#endregion

		#region "Constructors and destructor"
		public CheckComboBox()
		{
			// Owner drawing plus a DropDownHeight of 1 keeps the native list almost invisible.
			DrawMode = DrawMode.OwnerDrawVariable;
			DrawItem += (sender, e) => { e.DrawBackground(); }; //custom fix to handle the background styling
			valueSeparator = ", ";
			DropDownHeight = 1;
			DropDownStyle = ComboBoxStyle.DropDown;
			// The form must exist before CheckOnClick and Items are set, because both go through
			// dropdown.List.
			dropdown = new Dropdown(this);
			CheckOnClick = true;
			Items = new CustomCheckedListComboBoxItems(dropdown.List);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				dropdown?.Dispose();
				components?.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion


		#region "Methods"
		/*******************************************************************************
		'	Safely handles dropping up or down and resizing to make sure you are viewing
		'	all items while opening the dropdown box
		*******************************************************************************/
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			DoDropDown();
		}

		/// <summary>
		/// Sizes the form to show at most MaxDropDownItems rows. For example, 15 items, a limit of
		/// 8 and an item height of 15 give 8*15+2 = 122 pixels. An empty list still gets one row,
		/// so the window never collapses to zero height.
		/// </summary>
		private void DoDropDown()
		{
			if (!dropdown.Visible)
			{
				Rectangle r = this.RectangleToScreen(this.ClientRectangle);
				int itemCount = dropdown.List.Items.Count;

				if (itemCount > this.MaxDropDownItems)
					itemCount = this.MaxDropDownItems;
				else if (itemCount == 0)
					itemCount = 1;

				dropdown.Size = new Size(this.Size.Width,
						(dropdown.List.ItemHeight * itemCount) + 2);

				Point p = new Point(r.X, r.Y - dropdown.Size.Height);  //initial position is to display dropdown box above the control
				Point p2 = new Point(r.X, r.Y + this.Size.Height);     //alternate position is to display dropdown box below the control

				// Display the dropdown box below the control if it fits in the screen's working area, otherwise above it.
				int currDisplayHeight = Screen.FromControl(this).WorkingArea.Height;

				// The form goes below the control when its bottom edge stays under the
				// working-area height, otherwise above it.
				if (p2.Y + dropdown.Size.Height < currDisplayHeight)
				{
					dropdown.Location = p2;
				}
				else
				{
					dropdown.Location = p;
				}

				// Passing this sets the combo box's form as the owner of the pop-up window.
				dropdown.Show(this);

				// The form is resized to the width of the control, this will change if it can't all fit on the screen
				if (Win32.IsHorizontalScrollBarVisible(dropdown.List))
				{
					// Widens the form by a scroll bar's width plus 2 and, if it then passes the
					// right edge of the working area, moves it left by the overflow.
					dropdown.Width = dropdown.Width + SystemInformation.VerticalScrollBarWidth + 2;

					// If the form is wider then the screen, then we need to set it to the width of the screen
					if (dropdown.Left + dropdown.Width > Screen.FromControl(this).WorkingArea.Right)
						dropdown.Left = dropdown.Left - ((dropdown.Left + dropdown.Width) - Screen.FromControl(this).WorkingArea.Right);
				}

				// To address the possible vertical width of the combobox that exceeds the screeen height
				if (Win32.IsVerticalScrollBarVisible(dropdown.List))
					dropdown.Height = dropdown.Height + (dropdown.List.ItemHeight + 2);
			}
		}

		/// <summary>
		/// Only close requests sent by CloseDropdown, which carry CCBoxEventArgs, reach the base
		/// method and raise DropDownClosed; closings of the native list are dropped.
		/// </summary>
		protected override void OnDropDownClosed(EventArgs e)
		{
			if (e is Dropdown.CCBoxEventArgs)
			{
				base.OnDropDownClosed(e);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			//The Down key will display the dropdown box
			if (e.KeyCode == Keys.Down)
				OnDropDown(null);

			// Ignore any keystrokes which alter the item in the combo box
			e.Handled = (!e.Alt && ((e.KeyCode != Keys.Tab) && (e.KeyCode != Keys.Left) && 
				(e.KeyCode != Keys.Right) && (e.KeyCode != Keys.Home) && (e.KeyCode != Keys.End)));

			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Ignore any keystrokes which alter the item in the combo box
			e.Handled = true;
			base.OnKeyPress(e);
		}

		public bool GetItemChecked(int index)
		{
			// The same index check guards all four item accessors.
			if ((index < 0) || (index > this.Items.Count))
				throw new ArgumentOutOfRangeException("index", "value out of range");

			return dropdown.List.GetItemChecked(index);
		}

		public void SetItemChecked(int index, bool isChecked)
		{
			if ((index < 0) || (index > this.Items.Count))
				throw new ArgumentOutOfRangeException("index", "value out of range");

		   
			dropdown.List.SetItemChecked(index, isChecked);
			// A check changed from code does not go through the form, so the text is rebuilt here
			// to match.
			this.Text = dropdown.GetCheckedItemsStringValue();
		}

		public CheckState GetItemCheckState(int index)
		{
			if ((index < 0) || (index > this.Items.Count))
				throw new ArgumentOutOfRangeException("index", "value out of range");

			return dropdown.List.GetItemCheckState(index);
		}

		public void SetItemCheckState(int index, CheckState state)
		{
			if ((index < 0) || (index > this.Items.Count))
				throw new ArgumentOutOfRangeException("index", "value out of range");

			dropdown.List.SetItemCheckState(index, state);
			this.Text = dropdown.GetCheckedItemsStringValue();
		}

		// For some reason the combo box doesn't redraw properly when focus changes
		// It should just inherit this method and add this.Refresh(), but it does
		// something funny, and drawing is faster and easier then tracking down the
		// cause and effect of this bug.
		public override void Refresh()
		{
			base.Refresh();
			// The form's Refresh also rewrites this control's Text from the checked items.
			dropdown.Refresh();
		}
		#endregion


		#region "Properties"
		/// <summary>
		/// Used both to join labels and to trim the trailing copy, so it must not change while a
		/// text is being built.
		/// </summary>
		public string ValueSeparator
		{
			get
			{ 
				return valueSeparator; 
			}
			set
			{ 
				valueSeparator = value; 
			}
		}

		public bool CheckOnClick
		{
			get
			{
				return dropdown.List.CheckOnClick;
			}
			set
			{
				dropdown.List.CheckOnClick = value;
			}
		}

		public string DisplayMember
		{
			get
			{
				return dropdown.List.DisplayMember;
			}
			set
			{
				dropdown.List.DisplayMember = value;
			}
		}

		public CustomCheckedListComboBoxItems Items
		{
			get;
		}

		/// <summary>
		/// Subscriptions go straight to the list's event; handlers get this combo box and the
		/// '0'/'1' pattern.
		/// </summary>
		public event Action<CheckComboBox, string> ItemsStringStateChanged
		{
			add { this.dropdown.List.StringStateChanged += value; }
			remove { this.dropdown.List.StringStateChanged -= value; }
		}

		public CheckedListBox.CheckedItemCollection CheckedItems
		{
			get { return dropdown.List.CheckedItems; }
		}

		public CheckedListBox.CheckedIndexCollection CheckedIndices
		{
			get { return dropdown.List.CheckedIndices; }
		}

		/// <summary>
		/// True when the current Text differs from the text captured when the form was last
		/// activated.
		/// </summary>
		public bool ValueChanged
		{
			get { return dropdown.ValueChanged; }
		}
		#endregion

		#region "Events"
		/// <summary>
		/// Raised by the form with the checked list as sender.
		/// </summary>
		public event ItemCheckEventHandler ItemCheck;
		#endregion

		public void OnFinishedLoadingState()
		{
			// Records the current pattern as already reported, so the next check raises only on a
			// real change.
			this.dropdown?.List?.OnFinishedLoadingState();
		}

		public void ForceCloseDropDown()
		{
			// Commits the changes and runs even when the form is already marked closed.
			this.dropdown.CloseDropdown(true, true);
		}

		public static bool SameState(string s1, string s2)
		{
			// Ordinal comparison; two nulls count as the same, but null and a string do not.
			return String.Equals(s1, s2, StringComparison.Ordinal);
		}

		internal class Dropdown : System.Windows.Forms.Form
		{
			/// <summary>
			/// Marks a close request: AssignValues true keeps the changes, and false restores the
			/// snapshot.
			/// </summary>
			internal class CCBoxEventArgs : System.EventArgs
			{
				private bool assignValues;

				private System.EventArgs e;

				#region "Properties"
				public bool AssignValues
				{
					get { return assignValues; }
					set { assignValues = value; }
				}

				public System.EventArgs EventArgs
				{
					get { return e; }
					set { e = value; }
				}
				#endregion

				public CCBoxEventArgs(System.EventArgs e, bool assignValues)
				{
					this.e = e;
					this.assignValues = assignValues;
				}
			}

			internal class CustomCheckedListBox : System.Windows.Forms.CheckedListBox
			{
				private readonly CheckComboBox parent;
				public event Action<CheckComboBox, string> StringStateChanged;
				
				#region "Constructors"

				public CustomCheckedListBox(CheckComboBox parentComboBox)
				{
					this.parent = parentComboBox ?? throw new ArgumentNullException(nameof(parentComboBox));
					this.SelectionMode = SelectionMode.One;
					this.HorizontalScrollbar = true;
				}
				#endregion   

				#region "Overriden methods"
				/// <summary>
				/// Enter commits and Escape reverts, both through OnDeactivate. Delete unchecks
				/// every item, and Shift+Delete checks every item.
				/// </summary>
				protected override void OnKeyDown(KeyEventArgs e)
				{
					if (e.KeyCode == Keys.Return)
					{
						((Dropdown)Parent).OnDeactivate(new CheckComboBox.Dropdown.CCBoxEventArgs(null, true));
						e.Handled = true;
					}
					else if (e.KeyCode == Keys.Escape)
					{
						((Dropdown)Parent).OnDeactivate(new CheckComboBox.Dropdown.CCBoxEventArgs(null, false));
						e.Handled = true;
					}
					else if (e.KeyCode == Keys.Delete)
					{
						for (int i = 0; i < Items.Count; i++)
							SetItemChecked(i, e.Shift);
						e.Handled = true;
					}

					base.OnKeyDown(e);
				}

				//Handeling tracking the position of the mouse on the item in the checkboxlist
				private int curSelIndex = -1;
				/// <summary>
				/// Moves the selection with the mouse; curSelIndex avoids calling SetSelected again
				/// for the same row.
				/// </summary>
				protected override void OnMouseMove(MouseEventArgs e)
				{
					base.OnMouseMove(e);
					int index = this.IndexFromPoint(e.Location);
					if ((index >= 0) && (index != this.curSelIndex))
					{
						this.curSelIndex = index;
						this.SetSelected(index, true);
					}
				}

				#endregion
				#region "Internals"
				public bool[] ArrayState
				{
					get
					{
						bool[] states = new bool[Items.Count];
						for (int i = 0; i < states.Length; i++)
						{
							// Indeterminate counts as unchecked.
							states[i] = GetItemCheckState(i) == CheckState.Checked;
						}

						return states;
					}
				}

				/// <summary>
				/// For example, checks [true, false, true] give "101". On an exception this returns
				/// an empty string, and the warning is logged only once, because the flag is static
				/// and shared by all instances.
				/// </summary>
				public string StringState
				{
					get
					{ 
						try
						{
							string res = new string(ArrayState.Select(b => b ? '1' : '0').ToArray());
							return res;
						}
						catch (Exception ex)
						{
							if (logStringStateExceptions)
							{
								logStringStateExceptions = false; //we have to make sure we don't overload...
								FLog.Warn("Failed to get CheckListBox item state!", ex);
							}
							return string.Empty;
						}
					}
				}

				private string lastStringStateRaised;
				/// <summary>
				/// lastStringStateRaised starts null and StringState is never null, so the first
				/// call raises unless OnFinishedLoadingState has already set a baseline.
				/// </summary>
				public void RaiseStringStateChanged_IfChanged_FromUI()
				{
					string newStringState = StringState;
					if (SameState(newStringState, this.lastStringStateRaised))
						return;
					this.lastStringStateRaised = newStringState;
					this.StringStateChanged?.Invoke(this.parent, newStringState);
				}

				internal void OnFinishedLoadingState()
				{
					this.lastStringStateRaised = StringState;
				}
				
				#endregion

				#region Exception throttle
				private static bool logStringStateExceptions = true;
				#endregion
			}

			#region "Constructors"
			public Dropdown(CheckComboBox ccbParent)
			{			
				this.ccbParent = ccbParent;
				// The list is created before InitializeComponent because that method configures it
				// and adds it to the form.
				this.cclb = new CustomCheckedListBox(this.ccbParent);
				InitializeComponent();
				ShowInTaskbar = false;
				this.cclb.ItemCheck += new ItemCheckEventHandler(this.cclb_ItemCheck);
			}

			private void InitializeComponent()
			{
				this.SuspendLayout();

				//DROPDOWN INIT
				this.cclb.BorderStyle = BorderStyle.None;
				this.cclb.Dock = DockStyle.Fill;
				this.cclb.FormattingEnabled = true;
				this.cclb.Location = new System.Drawing.Point(0, 0);
				this.cclb.Name = "cclb";
				this.cclb.Size = new System.Drawing.Size(47, 15);
				this.cclb.TabIndex = 0;

				//WINDOW INIT
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = AutoScaleMode.Font;
				this.BackColor = System.Drawing.SystemColors.Menu;
				this.ClientSize = new System.Drawing.Size(47, 16);
				this.ControlBox = false;
				this.Controls.Add(this.cclb);
				this.ForeColor = System.Drawing.SystemColors.ControlText;
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				this.MinimizeBox = false;
				this.Name = "ccbParent";
				StartPosition = FormStartPosition.Manual;
				this.ResumeLayout(false);
			}
			#endregion    

			#region "Methods"
			/// <summary>
			/// Checked "A" and "B" with ", " first build "A, B, ", and the trailing separator is
			/// then cut to give "A, B"; no checked items give "".
			/// </summary>
			public string GetCheckedItemsStringValue()
			{
				StringBuilder str = new StringBuilder("");
				for (int i = 0; i < this.cclb.CheckedItems.Count; i++)
				{
					str.Append(this.cclb.GetItemText(cclb.CheckedItems[i])).Append(this.ccbParent.ValueSeparator);
				}
				if (str.Length > 0)
					str.Remove(str.Length - this.ccbParent.ValueSeparator.Length, this.ccbParent.ValueSeparator.Length);

				return str.ToString();
			}

			// Have to use this method of triggering the parent control to update it's
			// visual state since using refresh while the dropdown was activated caused
			// painting issues.
			public override void Refresh()
			{
				base.Refresh();
				ccbParent.Text = GetCheckedItemsStringValue();
			}

			public void CloseDropdown(bool enactChanges, bool force = false)
			{
				// Hiding the form deactivates it, which calls CloseDropdown again; this flag makes
				// that second call return early unless force is set.
				if (dropdownClosed && !force)
					return;

				if (enactChanges)
				{
					// Clears any native selection before the text is written.
					this.ccbParent.SelectedIndex = -1;
					this.ccbParent.Text = GetCheckedItemsStringValue();
				}
				else
				{
					// The snapshot is indexed by position, matching the items present when the
					// form was activated.
					for (int i = 0; i < this.cclb.Items.Count; i++)
						this.cclb.SetItemChecked(i, this.checkedStateArr[i]);
				}

				dropdownClosed = true;
				// Hide is posted to run after the current message has been handled.
				this.ccbParent.BeginInvoke(new Action(() =>
				{
					Hide();
				}));
				// These arguments let the parent's override pass the event on to the base method.
				ccbParent.OnDropDownClosed(new CCBoxEventArgs(null, false));

				// Committing or reverting may change the pattern; the event fires only if the
				// pattern differs from the last one reported.
				this.List.RaiseStringStateChanged_IfChanged_FromUI();
			}

			#endregion    

			#region "Internals"
			public bool ValueChanged
			{
				get
				{
					string nwValue = this.ccbParent.Text;
					// This amounts to plain inequality: for example, "" against "A" differs in
					// length and returns true.
					if (oldStrValue.Length > 0 && nwValue.Length > 0)
						return oldStrValue.CompareTo(nwValue) != 0;
					else
						return (oldStrValue.Length != nwValue.Length);
				}
			}

			public CustomCheckedListBox List
			{
				get
				{
					return this.cclb;
				}
			}
			#endregion

			#region "Overriden methods"
			/// <summary>
			/// Each time the form is activated it resets the closed flag and takes the snapshot
			/// that Escape restores.
			/// </summary>
			protected override void OnActivated(EventArgs e)
			{
				base.OnActivated(e);

				dropdownClosed = false;
				this.oldStrValue = this.ccbParent.Text;
				this.checkedStateArr = new bool[this.cclb.Items.Count];
				for (int i = 0; i < this.cclb.Items.Count; i++)
					this.checkedStateArr[i] = this.cclb.GetItemChecked(i);
			}

			/// <summary>
			/// A plain deactivation, such as clicking outside the form, commits the changes.
			/// </summary>
			protected override void OnDeactivate(EventArgs e)
			{
				base.OnDeactivate(e);
				CCBoxEventArgs ce = e as CCBoxEventArgs;
				if (ce != null)
					CloseDropdown(ce.AssignValues);
				else
					CloseDropdown(true);
			}
			#endregion

			#region "Variables"
			private bool[] checkedStateArr;
			private string oldStrValue = "";
			private readonly CustomCheckedListBox cclb;
			private readonly CheckComboBox ccbParent;
			/// <summary>
			/// Starts as true, so a forced close is the only kind that runs before the first
			/// activation.
			/// </summary>
			private bool dropdownClosed = true;
			#endregion

			#region "Events Methods"
			private void cclb_ItemCheck(object sender, ItemCheckEventArgs e)
			{
				if (ccbParent.ItemCheck != null)
					ccbParent.ItemCheck(sender, e);
			}
			#endregion
		}
	}
}
